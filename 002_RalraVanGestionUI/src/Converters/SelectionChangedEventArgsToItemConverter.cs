using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace RalraVan.Gestion.UI.Converters
{
    /// <summary>
    /// Gives the item just selected in a CollectionView, or null when the selection was cleared, for EventToCommandBehavior.
    /// </summary>
    public class SelectionChangedEventArgsToItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as SelectionChangedEventArgs)?.CurrentSelection.FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
