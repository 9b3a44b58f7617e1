/*
 * Supplies storage paths to shared code. The cache database and the full-image and thumbnail
 * folders sit under the app's personal folder, and temporary files use the system temp path. Paths
 * are only combined here; no directory is created.
 */
using System;
using System.IO;
using MiviLio.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.FileService))]

namespace MiviLio.Droid
{
    public class FileService : IFileService
    {
        static string GetLibraryFolder()
            => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public string GetDatabaseFilename()
            => Path.Combine(GetLibraryFolder(), "databases", "Cache.db3");

        public string GetFullImagePath()
            => Path.Combine(GetLibraryFolder(), "FullImages");

        public string GetThumbnailPath()
            => Path.Combine(GetLibraryFolder(), "Thumbnails");

        public string GetTemporaryPath()
            => Path.GetTempPath();
    }
}
