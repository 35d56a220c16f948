// Stand-in for Plugin.DeviceInfo: the phone's model name, which the phone sets.
namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }

    public class DeviceInfo
    {
        public string Model { get; set; } = "Unknown";
    }
}
