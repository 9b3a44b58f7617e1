// Stand-in for the Android platform's isolated storage: files under the app's private folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AppFolderStorage : IIsolatedStorageFile
    {
        private readonly string _root;

        public AppFolderStorage(string root)
        {
            _root = root;
        }

        private string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.FromResult(true);
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
