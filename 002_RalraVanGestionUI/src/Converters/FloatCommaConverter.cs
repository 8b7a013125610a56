using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Shows a float amount as text in the current culture and reads it back taking either a comma
    /// or a point as the decimal separator; text that is not a number leaves the amount as it is.
    /// </summary>
    public class FloatCommaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((float)value).ToString(CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string text = value?.ToString().Replace(",", separator).Replace(".", separator);
            return float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out float amount) ? amount : Binding.DoNothing;
        }
    }
}
