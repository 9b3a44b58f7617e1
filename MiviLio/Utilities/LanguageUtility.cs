/*
 * Finds the app's culture. iOS and Android ask the platform localization service, other platforms
 * use the .NET current culture, and the language code comes from that culture.
 */
using MiviLio.Services;
using System.Globalization;
using Xamarin.Forms;

namespace MiviLio.Utilities
{
    public static class LanguageUtility
    {
        public static string GetThreadLanguageCode()
        {
            // For example, a culture of en-US yields "en".
            return GetThreadCultureInfo().TwoLetterISOLanguageName;
        }

        public static CultureInfo GetThreadCultureInfo()
        {
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var localize = DependencyService.Get<ILocalize>();

                return localize.GetCurrentCultureInfo();
            }
            else
            {
                return CultureInfo.CurrentCulture;
            }
        }
    }
}
