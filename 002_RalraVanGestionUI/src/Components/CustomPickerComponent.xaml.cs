/*
 * Wraps customPicker as a reusable control. Title, items and selection are pushed into it through
 * bindable properties, and PickerSelectedIndexChanged copies the user's choice back into
 * PickerSelectedItem and PickerSelectedIndex before re-raising SelectedIndexChanged from the
 * component, which EventToCommandBehavior can hook by name.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Components
{
    public partial class CustomPickerComponent : StackLayout
    {
        public CustomPickerComponent()
        {
            InitializeComponent();
        }

        public event EventHandler SelectedIndexChanged;

        public static readonly BindableProperty PickerTitleProperty =
            BindableProperty.Create("PickerTitle", typeof(string), typeof(CustomPickerComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).customPicker.Title = (string)newVal);

        /// <summary>
        /// A new list replaces the inner picker's ItemsSource wholesale; this component does not
        /// watch the list for in-place changes.
        /// </summary>
        public static readonly BindableProperty PickerItemsSourceProperty =
            BindableProperty.Create("PickerItemsSource", typeof(IList), typeof(CustomPickerComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).customPicker.ItemsSource = (IList)newVal);

        /// <summary>
        /// TwoWay by default, so bound sources receive the user's choice.
        /// </summary>
        public static readonly BindableProperty PickerSelectedItemProperty =
            BindableProperty.Create("PickerSelectedItem", typeof(object), typeof(CustomPickerComponent),
                propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).customPicker.SelectedItem = newVal,
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Defaults to -1, the Picker value for no selection; being TwoWay, a user's pick writes
        /// the new index back to the bound source.
        /// </summary>
        public static readonly BindableProperty PickerSelectedIndexProperty =
            BindableProperty.Create("PickerSelectedIndex", typeof(int), typeof(CustomPickerComponent), -1,
                propertyChanged: (bindable, oldVal, newVal) => ((CustomPickerComponent)bindable).customPicker.SelectedIndex = (int)newVal,
                defaultBindingMode: BindingMode.TwoWay);

        public string PickerTitle
        {
            get => (string)GetValue(PickerTitleProperty);
            set => SetValue(PickerTitleProperty, value);
        }

        public IList PickerItemsSource
        {
            get => (IList)GetValue(PickerItemsSourceProperty);
            set => SetValue(PickerItemsSourceProperty, value);
        }

        public object PickerSelectedItem
        {
            get => GetValue(PickerSelectedItemProperty);
            set => SetValue(PickerSelectedItemProperty, value);
        }

        public int PickerSelectedIndex
        {
            get => (int)GetValue(PickerSelectedIndexProperty);
            set => SetValue(PickerSelectedIndexProperty, value);
        }

        /// <summary>
        /// A plain property, as on Picker, so XAML hands the Binding itself to the inner picker.
        /// </summary>
        public BindingBase ItemDisplayBinding
        {
            get => customPicker.ItemDisplayBinding;
            set => customPicker.ItemDisplayBinding = value;
        }

        private void PickerSelectedIndexChanged(object sender, EventArgs e)
        {
            // Set before raising SelectedIndexChanged so handlers already read the new selection.
            PickerSelectedItem = customPicker.SelectedItem;
            // Writing the index runs its callback, which sets the same index on the inner picker;
            // an unchanged index raises no further event, so the copy ends here.
            PickerSelectedIndex = customPicker.SelectedIndex;
            SelectedIndexChanged?.Invoke(this, e);
        }
    }
}
