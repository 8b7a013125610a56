/*
 * An entry control built from customEntry and customEntryIcon. Bindable properties push their
 * values into those inner views through propertyChanged callbacks, while Keyboard, ReturnType and
 * ClearButtonVisible read and write the inner entry directly and so cannot be bound. Typed text
 * flows back through EntryTextChanged into Text and out again through the component's own
 * TextChanged event.
 */
using System;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Components
{
    public partial class CustomEntryComponent : StackLayout
    {
        public CustomEntryComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-raised with the inner entry's args and the component as sender;
        /// EventToCommandBehavior can hook it by name, as the products search field does.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>
        /// TwoWay by default, so bound sources receive what the user types.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(CustomEntryComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.Text = (string)newVal,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Named PlaceholderText here, it lands on the inner entry's Placeholder.
        /// </summary>
        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create("PlaceholderText", typeof(string), typeof(CustomEntryComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.Placeholder = (string)newVal);

        /// <summary>
        /// Shows the icon space beside the entry; search fields turn it off.
        /// </summary>
        public static readonly BindableProperty HasImageProperty =
            BindableProperty.Create("HasImage", typeof(bool), typeof(CustomEntryComponent), true,
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntryIcon.IsVisible = (bool)newVal);

        /// <summary>
        /// Only sets the icon's source; whether it is visible depends on HasImage.
        /// </summary>
        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create("IconImageSource", typeof(ImageSource), typeof(CustomEntryComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntryIcon.Source = (ImageSource)newVal);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create("IsPassword", typeof(bool), typeof(CustomEntryComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.IsPassword = (bool)newVal);

        /// <summary>
        /// The propertyChanged callback runs only when the value differs, which stops the
        /// entry-to-Text-to-entry round trip after one pass.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        public bool HasImage
        {
            get => (bool)GetValue(HasImageProperty);
            set => SetValue(HasImageProperty, value);
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        /// <summary>
        /// A plain pass-through, not a bindable property: only direct assignment, as in an object
        /// initializer, reaches the inner entry, and reading returns the entry's current value.
        /// </summary>
        public Keyboard Keyboard
        {
            get => customEntry.Keyboard;
            set => customEntry.Keyboard = value;
        }

        public ReturnType ReturnType
        {
            get => customEntry.ReturnType;
            set => customEntry.ReturnType = value;
        }

        public ClearButtonVisibility ClearButtonVisible
        {
            get => customEntry.ClearButtonVisibility;
            set => customEntry.ClearButtonVisibility = value;
        }

        private void EntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Set before raising TextChanged so handlers already read the new Text.
            Text = e.NewTextValue;
            TextChanged?.Invoke(this, e);
        }
    }
}
