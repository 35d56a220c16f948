/*
 * Maps a WasteCalendarType value to a short image name, one name per enum case handled in the
 * switch, such as Bio to "bio" and Paper to "paper"; ConvertBack always returns an empty string,
 * so a two-way binding cannot recover the enum.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class WasteCalendarTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a boxed WasteCalendarType, or is null, throws on this cast.
            var wasteType = (WasteCalendarType)value;
            // Any enum value not listed below falls through the switch and yields this empty
            // string.
            var result = string.Empty;

            switch (wasteType)
            {
                case WasteCalendarType.BestBag:
                    result = "best";
                    break;

                case WasteCalendarType.Bio:
                    result = "bio";
                    break;

                case WasteCalendarType.Christmas:
                    result = "christmas";
                    break;

                case WasteCalendarType.GeneralWaste:
                    result = "general";
                    break;

                case WasteCalendarType.Paper:
                    result = "paper";
                    break;

                case WasteCalendarType.Plastic:
                    result = "plastic";
                    break;

                case WasteCalendarType.PruningWaste:
                    result = "pruning";
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
