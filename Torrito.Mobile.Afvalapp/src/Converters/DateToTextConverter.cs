using System;
using System.Globalization;
using Torrito.Mobile.Afvalapp.Resx;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class DateToTextConverter : IValueConverter
    {
        /// <summary>
        /// Today and tomorrow by name, any other date as the long date of the app language. Only
        /// the date part counts.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var date = ((DateTime)value).Date;

            if (date == DateTime.Today)
                return AppResources.Today;

            if (date == DateTime.Today.AddDays(1))
                return AppResources.Tomorrow;

            return date.ToString("D", new CultureInfo(App.Language));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
