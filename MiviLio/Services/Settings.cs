/*
 * Stores user settings in Xamarin.Essentials Preferences, keyed by each property's name, so
 * renaming a property orphans its saved value.
 */
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Services.Settings))]

namespace MiviLio.Services
{
    public class Settings : ISettings
    {
        /// <summary>
        /// An unset Language reads back as this sentinel, exposed through NotSetLanguage so callers
        /// can detect it.
        /// </summary>
        private const string NotSetLanguageCode = "XX";

        public string Language
        {
            get => Preferences.Get(nameof(Language), NotSetLanguageCode);
            set => Preferences.Set(nameof(Language), value);
        }

        public bool ResizeImagesOnDevice
        {
            get => Preferences.Get(nameof(ResizeImagesOnDevice), false);
            set => Preferences.Set(nameof(ResizeImagesOnDevice), value);
        }

        public string NotSetLanguage => NotSetLanguageCode;
        public string PrefredName
        {
            get => Preferences.Get(nameof(PrefredName), string.Empty);
            set => Preferences.Set(nameof(PrefredName), value);
        }
    }
}
