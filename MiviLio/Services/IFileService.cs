/*
 * Supplies platform locations for the cache database, thumbnails, full images and temporary files.
 */
namespace MiviLio.Services
{
    public interface IFileService
    {
        string GetDatabaseFilename();
        string GetThumbnailPath();

        string GetFullImagePath();

        string GetTemporaryPath();
    }
}
