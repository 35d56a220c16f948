using System;
using System.Globalization;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class BoolToCheckConverter : IValueConverter
    {
        /// <summary>
        /// True shows the check image the pages use for a ticked row; false shows no image.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? ImageSource.FromFile("check.png") : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
