/*
 * Maps a WasteCalendarType to its display text taken from the AppResources strings, one case per
 * waste type handled in the switch; ConvertBack always returns an empty string, so a two-way
 * binding cannot recover the enum.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Torrito.Mobile.Afvalapp.Resx;

namespace Torrito.Mobile.Afvalapp.Converters
{
    public class WasteCalendarTypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or one that is not a boxed WasteCalendarType, throws on this cast.
            var wasteType = (WasteCalendarType)value;
            // An enum value with no case below falls through and is returned as this empty string.
            var result = string.Empty;

            switch (wasteType)
            {
                // The culture argument is not consulted; the text is whatever the AppResources
                // property returns.
                case WasteCalendarType.BestBag:
                    result = AppResources.WasteTypeBest;
                    break;

                case WasteCalendarType.Bio:
                    result = AppResources.WasteTypeBio;
                    break;

                case WasteCalendarType.Christmas:
                    result = AppResources.WasteTypeChristmas;
                    break;

                case WasteCalendarType.GeneralWaste:
                    result = AppResources.WasteTypeGeneral;
                    break;

                case WasteCalendarType.Paper:
                    result = AppResources.WasteTypePaper;
                    break;

                case WasteCalendarType.Plastic:
                    result = AppResources.WasteTypePlastic;
                    break;

                case WasteCalendarType.PruningWaste:
                    result = AppResources.WasteTypePruning;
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
