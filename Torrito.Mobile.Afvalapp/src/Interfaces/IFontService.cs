/*
 * Reports the device font size and screen density in dpi.
 */
namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IFontService
    {
        float GetFontSize();
        int GetDensityDpi();
    }
    
}
