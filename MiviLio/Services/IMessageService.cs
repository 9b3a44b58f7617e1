/*
 * Shows a transient text message for either a long or a short duration.
 */
namespace MiviLio.Services
{
    public interface IMessageService
    {
        void LongAlert(string message);

        void ShortAlert(string message);
    }
}
