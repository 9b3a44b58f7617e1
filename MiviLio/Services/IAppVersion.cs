/*
 * Reports the app's version as text and its build as an integer.
 */
namespace MiviLio.Services
{
    public interface IAppVersion
    {
        string GetVersion();
        int GetBuild();
    }
}
