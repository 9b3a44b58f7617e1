// Stand-in for Xamarin.Essentials.DeviceInfo: read from the device's Android.OS.Build.
using Android.OS;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Manufacturer => Build.Manufacturer;

        public static string Model => Build.Model;

        /// <summary>The user-given device name is not kept by the stand-in device; Android then falls back to the model.</summary>
        public static string Name => Build.Model;

        public static string VersionString => Build.VERSION.Release;

        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>The stand-in device (Android.StandIn.Phone) is a phone.</summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        /// <summary>Emulators name themselves in their model or manufacturer.</summary>
        public static DeviceType DeviceType
        {
            get
            {
                var model = Model ?? string.Empty;
                var manufacturer = Manufacturer ?? string.Empty;
                bool emulator = model.Contains("google_sdk") || model.Contains("Emulator")
                    || model.Contains("Android SDK built for") || manufacturer.Contains("Genymotion");
                return emulator ? DeviceType.Virtual : DeviceType.Physical;
            }
        }
    }
}
