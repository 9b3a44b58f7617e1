/*
 * Replaces the registered tags with the given array.
 */
namespace MiviLio.Services
{
    public interface ITagRegistrationService
    {
        void ChangeTags(string[] tags);
    }
}
