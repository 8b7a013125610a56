using System;
using System.Globalization;
using RalraVan.Gestion.Core.Helpers;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Text of a user's active status, from the Strings keys Active and Inactive.
    /// </summary>
    public class ActiveStatusToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new TranslatorHelper().GetString(value is bool active && active ? "Active" : "Inactive");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
