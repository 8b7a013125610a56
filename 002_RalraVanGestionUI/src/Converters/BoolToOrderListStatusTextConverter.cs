using System;
using System.Globalization;
using RalraVan.Gestion.Core.Helpers;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Text of an order's status, from the Strings keys Sent and NotSent that the list filter also uses.
    /// </summary>
    public class BoolToOrderListStatusTextConverter : IValueConverter
    {
        readonly string trueKey, falseKey;

        public BoolToOrderListStatusTextConverter() : this("Sent", "NotSent")
        {
        }

        protected BoolToOrderListStatusTextConverter(string trueKey, string falseKey)
        {
            this.trueKey = trueKey;
            this.falseKey = falseKey;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new TranslatorHelper().GetString(value is bool flag && flag ? trueKey : falseKey);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
