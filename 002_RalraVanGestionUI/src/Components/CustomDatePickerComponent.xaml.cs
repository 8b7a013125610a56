/*
 * Wraps a XAML date picker behind a bindable PickerDate. Setting the property pushes the date into
 * the picker, and a picked date is written back to the property before DateSelected is raised.
 */
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Components
{
    public partial class CustomDatePickerComponent : StackLayout
    {
        public CustomDatePickerComponent()
        {
            InitializeComponent();
        }

        public event System.EventHandler<DateChangedEventArgs> DateSelected;

        /// <summary>
        /// Two-way by default so that picked dates reach the bound source; the default is
        /// DateTime's minimum value.
        /// </summary>
        public static readonly BindableProperty PickerDateProperty =
            BindableProperty.Create("PickerDate", typeof(System.DateTime), typeof(CustomDatePickerComponent),
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    ((CustomDatePickerComponent)bindable).customDatePicker.Date = (System.DateTime)newVal;
                }, defaultValue: new System.DateTime(),
                defaultBindingMode: BindingMode.TwoWay);

        public System.DateTime PickerDate
        {
            get
            {
                return (System.DateTime)GetValue(PickerDateProperty);
            }
            set
            {
                SetValue(PickerDateProperty, value);
            }
        }

        private void DatePickerTapped(object sender, System.EventArgs e)
        {
            customDatePicker.Focus();
        }

        private void DatePickerDateSelected(object sender, DateChangedEventArgs e)
        {
            // Set first so that DateSelected handlers read the new PickerDate.
            PickerDate = customDatePicker.Date;
            DateSelected?.Invoke(this, e);
        }
    }
}
