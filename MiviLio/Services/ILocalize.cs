/*
 * Reads the current CultureInfo and sets the app's locale to another one.
 */
using System.Globalization;

namespace MiviLio.Services
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
