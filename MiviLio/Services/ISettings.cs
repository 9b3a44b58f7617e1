/*
 * User preferences: the language, with NotSetLanguage as the value for no choice, on-device image
 * resizing and the preferred name.
 */
namespace MiviLio.Services
{
    public interface ISettings
    {
        string NotSetLanguage { get; }

        string Language { get; set; }
        bool ResizeImagesOnDevice { get; set; }
        string PrefredName { get; set; }
    }
}
