using System;
using System.Globalization;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class PastDateToColorConverter : IValueConverter
    {
        /// <summary>
        /// Dates before today are greyed out; today and later get the main text colour.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (((DateTime)value).Date < DateTime.Today)
                return Color.Gray;

            return Application.Current.Resources["MainTextColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
