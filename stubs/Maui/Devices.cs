// Stand-in for Microsoft.Maui.Essentials' Microsoft.Maui.Devices (DeviceInfo, DeviceDisplay) off a device:
// the app runs as on a phone with a display 1080 pixels wide.
namespace Microsoft.Maui.Devices
{
    public enum DeviceIdiom
    {
        Unknown,
        Phone,
        Tablet
    }

    public interface IDeviceInfo
    {
        DeviceIdiom Idiom { get; }
    }

    public static class DeviceInfo
    {
        private sealed class PhoneDeviceInfo : IDeviceInfo
        {
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
        }

        public static IDeviceInfo Current { get; } = new PhoneDeviceInfo();

        public static DeviceIdiom Idiom => Current.Idiom;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        public double Width { get; }

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 2.625);
    }
}
