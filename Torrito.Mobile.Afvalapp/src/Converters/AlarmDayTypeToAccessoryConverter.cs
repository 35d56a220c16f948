/*
 * Binding converter that returns "checkmark" when the bound int equals the stored
 * Settings.AlarmDayType and "none" otherwise; ConvertBack always yields "none", and a null or
 * non-int value throws on the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Helpers;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class AlarmDayTypeToAccessoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Settings.AlarmDayType != (int)value)
                return "none";

            return "checkmark";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return "none";
        }
    }
}
