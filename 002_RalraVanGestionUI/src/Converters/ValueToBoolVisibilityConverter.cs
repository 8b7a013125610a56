using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// True when there is a value: not null and, for text, not empty or blank.
    /// </summary>
    public class ValueToBoolVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
