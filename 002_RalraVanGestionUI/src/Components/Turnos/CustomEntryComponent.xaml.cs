/*
 * An entry wrapper for the Turnos screens. Each bindable property pushes its value into
 * customEntry through a propertyChanged callback, and the constructor subscribes to the entry's
 * TextChanged so typed text returns to Text. Unlike the general CustomEntryComponent it makes
 * MaxLength, Keyboard and alignment bindable, but raises no TextChanged event of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Components.Turnos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEntryComponent : StackLayout
    {
        /// <summary>
        /// TwoWay by default, so bound sources receive what the user types.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(CustomEntryComponent),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.Text = (string)newVal);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(
            propertyName: "PlaceholderText",
            returnType: typeof(string),
            declaringType: typeof(CustomEntryComponent),
            propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.Placeholder = (string)newVal);

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
        }

        /// <summary>
        /// Defaults to int.MaxValue, in effect no limit; the callback does not run for a default
        /// value, so the inner entry keeps its own setting until one is assigned.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(
            propertyName: "MaxLength",
            returnType: typeof(int),
            declaringType: typeof(CustomEntryComponent),
            defaultValue: int.MaxValue,
            propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.MaxLength = (int)newVal);

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        /// <summary>
        /// Bindable here, unlike the plain pass-through on the general entry component, so a page
        /// can bind the keyboard type.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(
            propertyName: "Keyboard",
            returnType: typeof(Keyboard),
            declaringType: typeof(CustomEntryComponent),
            defaultValue: Keyboard.Default,
            propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.Keyboard = (Keyboard)newVal);

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        /// <summary>
        /// With no default given it starts at TextAlignment's zero value, Start, and the inner
        /// entry is left alone until a value is set.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(
            propertyName: "HorizontalTextAlignment",
            returnType: typeof(TextAlignment),
            declaringType: typeof(CustomEntryComponent),
            propertyChanged: (bindable, oldVal, newVal) => ((CustomEntryComponent)bindable).customEntry.HorizontalTextAlignment = (TextAlignment)newVal);

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }

        public CustomEntryComponent()
        {
            // The subscription follows InitializeComponent because customEntry exists only after
            // it; writing Text re-enters the callback, which sets unchanged text and so raises
            // nothing more.
            InitializeComponent();

            // Copies what the user types back into Text so a two-way binding reaches the page.
            customEntry.TextChanged += (s, e) =>
            {
                Text = e.NewTextValue;
            };
        }
    }
}
