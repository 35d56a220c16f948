/*
 * Returns "checkmark" when the bound int matches Settings.AlarmHour and "none" otherwise: with
 * AlarmHour 7, a bound 7 gives "checkmark" and 8 gives "none"; ConvertBack always yields "none".
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Helpers;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class AlarmTimeToAccessoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Settings.AlarmHour != (int)value)
                return "none";

            return "checkmark";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "none";
        }
    }
}
