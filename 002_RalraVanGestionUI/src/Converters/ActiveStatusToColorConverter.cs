using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Colour of a user's active status: green when active, red when not.
    /// </summary>
    public class ActiveStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool active && active ? Color.Green : Color.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
