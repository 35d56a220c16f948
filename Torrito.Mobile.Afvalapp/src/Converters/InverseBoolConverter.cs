using System;
using System.Globalization;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Negates a bool in both directions, so it also serves TwoWay bindings.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
