using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Hands the value on unchanged both ways; a place to set a breakpoint on a binding.
    /// </summary>
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
