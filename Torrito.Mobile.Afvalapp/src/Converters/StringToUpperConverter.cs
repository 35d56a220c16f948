/*
 * A one-way converter that shows text in capitals; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class StringToUpperConverter : IValueConverter
    {
        /// <summary>
        /// Upper-cases the text; null stays null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string also gives null, and ToUpper uses the current culture
            // rather than the culture argument.
            return (value as string)?.ToUpper();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
