using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Formats a float price for display as "$ " plus the number in default formatting, e.g. 12.5f
    /// becomes "$ 12.5".
    /// </summary>
    public class FloatToPriceConverter: IValueConverter, IMarkupExtension
    {
        public float price;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed float; any other value type throws here.
            return "$ " + (float) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert writes the number in the current culture after "$ ", so it is read back the same way.
            return float.Parse(value.ToString().Replace("$", string.Empty));
        }

        /// <summary>
        /// Returning this lets XAML use the converter inline as a markup extension.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
