using System;
using System.Globalization;
using RalraVan.Gestion.Core.Models;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Describes an account movement by its voucher, as the open vouchers list does: type, letter, center-number.
    /// </summary>
    public class CurrentAccountDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is CurrentAccount account ? $"{account.ShortDescriptioneType} {account.Letter} {account.TransmitterCenter:0000}-{account.VoucherNumber:00000000}" : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
