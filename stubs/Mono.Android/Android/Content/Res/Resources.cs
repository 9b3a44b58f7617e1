// Stand-in for Android.Content.Res: Resources (display metrics, configuration) and ColorStateList.
using Android.StandIn;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics => new DisplayMetrics
        {
            WidthPixels = Phone.ScreenWidthPixels,
            HeightPixels = Phone.ScreenHeightPixels,
            Density = Phone.ScreenDensity,
            ScaledDensity = Phone.ScreenDensity,
            DensityDpi = (int)(Phone.ScreenDensity * 160),
        };

        public Configuration Configuration => new Configuration { Locale = Java.Util.Locale.Default };
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; }
    }

    /// <summary>A colour per view state; here the one colour every state has.</summary>
    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Android.Graphics.Color color)
        {
            DefaultColor = color.ToArgb();
        }

        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(color);

        public int DefaultColor { get; }
    }
}
