// Stand-in for the Android platform's DeviceInfo: the device's screen as Forms sees it.
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidthPixels, Phone.ScreenHeightPixels);

        public override Size ScaledScreenSize => new Size(Phone.ScreenWidthPixels / ScalingFactor, Phone.ScreenHeightPixels / ScalingFactor);

        public override double ScalingFactor => Phone.ScreenDensity;
    }
}
