using System.Globalization;
using System.Threading;
using MiviLio.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.Localize))]

namespace MiviLio.Droid
{
    public class Localize : ILocalize
    {
        /// <summary>
        /// Java writes the device locale as "en_US"; .NET wants "en-US". A region .NET does not know
        /// falls back to the language alone, and an unknown language to English.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var locale = Java.Util.Locale.Default;
            try
            {
                return new CultureInfo(locale.ToString().Replace("_", "-"));
            }
            catch (CultureNotFoundException)
            {
                try
                {
                    return new CultureInfo(locale.Language);
                }
                catch (CultureNotFoundException)
                {
                    return new CultureInfo("en");
                }
            }
        }

        // Sets the cultures of the calling thread (the main thread when the app starts).
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
