// Stand-in for the device's media store: files given to the device (shared into the app or chosen
// in a picker) get content URIs that the ContentResolver answers for.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Webkit;

namespace Android.StandIn
{
    public static partial class Phone
    {
        /// <summary>A file in the media store.</summary>
        public sealed class MediaFile
        {
            public long Id;
            public string Path;
            public string MimeType;
            public string Table;
        }

        private static readonly List<MediaFile> Media = new List<MediaFile>();

        /// <summary>
        /// Puts the file into the media store and returns its content URI:
        /// content://media/external/images/media/ID for images, .../video/media/ID for videos.
        /// </summary>
        public static Android.Net.Uri GiveFile(string path)
        {
            var fullPath = System.IO.Path.GetFullPath(path);
            if (!File.Exists(fullPath)) throw new FileNotFoundException("No such file on the device.", fullPath);
            var type = MediaType(fullPath);
            var table = type == null ? "file" : type.StartsWith("image/") ? "images/media" : type.StartsWith("video/") ? "video/media" : "file";
            MediaFile file;
            lock (Media)
            {
                file = Media.FirstOrDefault(m => m.Path == fullPath);
                if (file == null)
                {
                    file = new MediaFile { Id = Media.Count + 1, Path = fullPath, MimeType = type, Table = table };
                    Media.Add(file);
                }
            }
            return Android.Net.Uri.Parse($"content://media/external/{file.Table}/{file.Id}");
        }

        /// <summary>The MIME type of a file by its extension.</summary>
        public static string MediaType(string path)
            => MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(path).TrimStart('.'));

        /// <summary>The media store rows a URI names: one item, or a whole table.</summary>
        internal static List<MediaFile> MediaRows(Android.Net.Uri uri)
        {
            if (uri.Scheme != "content" || uri.Authority != "media") return null;
            var segments = uri.PathSegments;
            if (segments.Count < 2 || segments[0] != "external") return null;
            var table = string.Join("/", segments.Skip(1).TakeWhile(s => !long.TryParse(s, out _)));
            var last = segments[segments.Count - 1];
            lock (Media)
            {
                var rows = Media.Where(m => table == "file" || m.Table == table);
                if (long.TryParse(last, out var id)) rows = rows.Where(m => m.Id == id);
                return rows.ToList();
            }
        }
    }
}
