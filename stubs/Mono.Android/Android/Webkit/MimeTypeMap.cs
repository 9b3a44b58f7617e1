// Stand-in for Android.Webkit.MimeTypeMap: file extensions to MIME types and back.
using System.Collections.Generic;
using System.Linq;

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        // First extension of a type is the one GetExtensionFromMimeType gives.
        private static readonly (string extension, string type)[] Table =
        {
            ("jpg", "image/jpeg"), ("jpeg", "image/jpeg"), ("png", "image/png"), ("gif", "image/gif"),
            ("bmp", "image/x-ms-bmp"), ("webp", "image/webp"), ("heic", "image/heic"),
            ("mp4", "video/mp4"), ("m4v", "video/mp4"), ("3gp", "video/3gpp"), ("webm", "video/webm"),
            ("mkv", "video/x-matroska"), ("mov", "video/quicktime"), ("avi", "video/avi"),
            ("mp3", "audio/mpeg"), ("txt", "text/plain"), ("html", "text/html"), ("pdf", "application/pdf"),
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>
        /// Only the eighteen listed extensions resolve here, while Android's map knows many more.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension)
            => Table.Where(e => e.extension == extension?.ToLowerInvariant()).Select(e => e.type).FirstOrDefault();

        public string GetExtensionFromMimeType(string mimeType)
            => Table.Where(e => e.type == mimeType?.ToLowerInvariant()).Select(e => e.extension).FirstOrDefault();

        public bool HasExtension(string extension) => GetMimeTypeFromExtension(extension) != null;

        public bool HasMimeType(string mimeType) => GetExtensionFromMimeType(mimeType) != null;

        /// <summary>The extension of the URL's last path segment ("" when none).</summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return string.Empty;
            var path = url.Split('#')[0].Split('?')[0];
            var name = path.Substring(path.LastIndexOf('/') + 1);
            // Android returns "" for a name with characters other than letters, digits and _.-()%,
            // but this stub accepts any name.
            int dot = name.LastIndexOf('.');
            return dot < 0 ? string.Empty : name.Substring(dot + 1);
        }
    }
}
