// Stand-in for Xamarin.Essentials.DevicePlatform (a named value; ToString gives the name).
namespace Xamarin.Essentials
{
    /// <summary>
    /// Lacks Essentials' other platforms, such as iOS and UWP, and the == operator.
    /// </summary>
    public readonly struct DevicePlatform
    {
        private readonly string devicePlatform;

        private DevicePlatform(string devicePlatform)
        {
            this.devicePlatform = devicePlatform;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public override string ToString() => devicePlatform ?? string.Empty;
    }
}
