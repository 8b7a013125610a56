using System;
using System.Globalization;
using System.Collections;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// True when the collection is null or empty, the opposite of CountToInvertedVisibilityConverter.
    /// </summary>
    public class CountToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is ICollection items && items.Count > 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
