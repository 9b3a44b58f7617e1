// Stand-in for Xamarin.Forms.Platform.Android.ColorExtensions: Forms colours as Android colours.
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        /// <summary>Each component (0..1) scaled to a byte, as Android keeps them.</summary>
        public static AColor ToAndroid(this Color self)
        {
            return new AColor((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G), (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }
}
