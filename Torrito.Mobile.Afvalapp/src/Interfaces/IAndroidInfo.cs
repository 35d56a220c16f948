/*
 * Contract that returns the Android API level as an integer.
 */
namespace Torrito.Mobile.Afvalapp.Interfaces
{
    public interface IAndroidInfo
    {
        int GetApiLevel();
    }
}
