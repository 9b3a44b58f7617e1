// Stand-in for Java.Util.Locale: the device locale (Phone.Locale) as language and country.
using Android.StandIn;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country = "")
        {
            Language = language;
            Country = country;
        }

        /// <summary>The device's locale, such as en_US for Phone.Locale "en-US".</summary>
        public static Locale Default
        {
            get
            {
                var parts = (Phone.Locale ?? "en").Replace('_', '-').Split('-');
                return new Locale(parts[0].ToLowerInvariant(), parts.Length > 1 ? parts[parts.Length - 1].ToUpperInvariant() : string.Empty);
            }
        }

        public string Language { get; }

        public string Country { get; }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }
}
