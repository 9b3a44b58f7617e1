// Stand-in for Xamarin.Essentials.DeviceIdiom (a named value; ToString gives the name).
namespace Xamarin.Essentials
{
    /// <summary>
    /// Lacks Essentials' Desktop, TV and Watch values and the == operator.
    /// </summary>
    public readonly struct DeviceIdiom
    {
        private readonly string deviceIdiom;

        private DeviceIdiom(string deviceIdiom)
        {
            this.deviceIdiom = deviceIdiom;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static DeviceIdiom Unknown { get; } = new DeviceIdiom("Unknown");

        public override string ToString() => deviceIdiom ?? string.Empty;
    }
}
