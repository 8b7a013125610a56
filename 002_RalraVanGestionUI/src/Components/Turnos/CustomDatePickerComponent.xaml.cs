/*
 * A StackLayout that wraps the inner date picker customDatePicker and exposes Date, MinimumDate
 * and MaximumDate as bindable properties. Each property's change callback copies the new value
 * onto the inner picker. The picker's DateSelected event writes the user's choice back to Date, so
 * a binding on Date receives selections.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Components.Turnos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomDatePickerComponent : StackLayout
    {
        /// <summary>
        /// TwoWay by default, so a date the user picks, written back through Date, reaches the
        /// bound source without the binding declaring a mode.
        /// </summary>
        public static readonly BindableProperty DateProperty =
            BindableProperty.Create(
            propertyName: "Date",
            returnType: typeof(DateTime),
            declaringType: typeof(CustomDatePickerComponent),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var customDatePickerComponent = (CustomDatePickerComponent)bindable;
                // When the change came from DateSelected, the picker already holds this value, so
                // reassigning it raises no further selection event.
                customDatePickerComponent.customDatePicker.Date = (DateTime)newVal;
            });

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        /// <summary>
        /// OneWay: limits only flow from the source into the picker, never back.
        /// </summary>
        public static readonly BindableProperty MinimumDateProperty =
            BindableProperty.Create(
            propertyName: "MinimumDate",
            returnType: typeof(DateTime),
            declaringType: typeof(CustomDatePickerComponent),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var customDatePickerComponent = (CustomDatePickerComponent)bindable;
                customDatePickerComponent.customDatePicker.MinimumDate = (DateTime)newVal;
            });

        public DateTime MinimumDate
        {
            get => (DateTime)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public static readonly BindableProperty MaximumDateProperty =
            BindableProperty.Create(
            propertyName: "MaximumDate",
            returnType: typeof(DateTime),
            declaringType: typeof(CustomDatePickerComponent),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: (bindable, oldVal, newVal) =>
            {
                var customDatePickerComponent = (CustomDatePickerComponent)bindable;
                customDatePickerComponent.customDatePicker.MaximumDate = (DateTime)newVal;
            });

        public DateTime MaximumDate
        {
            get => (DateTime)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public CustomDatePickerComponent()
        {
            InitializeComponent();

            // Subscribed after InitializeComponent, because customDatePicker is only created
            // there.
            customDatePicker.DateSelected += (s, e) =>
            {
                Date = customDatePicker.Date;
            };
        }

        /// <summary>
        /// Focusing the inner picker opens its date selection, letting a tap on the surrounding
        /// layout act like a tap on the picker.
        /// </summary>
        private void DatePickerTapped(object sender, EventArgs e)
        {
            customDatePicker.Focus();
        }
    }
}
