using System.Globalization;
using System.Threading;
using MiviLio.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.Localize))]

namespace MiviLio.Droid
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Java writes the device locale as "en_US"; .NET wants "en-US".
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            return new CultureInfo(Java.Util.Locale.Default.ToString().Replace("_", "-"));
        }

        // Sets the cultures of the calling thread (the main thread when the app starts).
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
