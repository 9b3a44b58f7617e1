// Stand-in for Android.OS.Build: the device's make, model and Android version (from Phone).
using Android.StandIn;

namespace Android.OS
{
    public class Build
    {
        public static string Manufacturer => Phone.Manufacturer;

        public static string Model => Phone.Model;

        public class VERSION
        {
            public static string Release => Phone.AndroidRelease;

            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.SdkLevel;
        }
    }

    /// <summary>
    /// Names only levels 19 to 30 and skips 20, while the binding's enum names many more.
    /// </summary>
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
    }
}
