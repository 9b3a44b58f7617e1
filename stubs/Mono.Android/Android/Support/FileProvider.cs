// Stand-in for Android.Support.V4.Content.FileProvider: content URIs for the
// app's own files under an authority the manifest declares.
using System;
using System.IO;
using Android.Content;
using Android.StandIn;

namespace Android.Support.V4.Content
{
    public class FileProvider : ContentProvider
    {
        /// <summary>content://AUTHORITY/files/... or .../cache/... for a file in the app's folder.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!Phone.Package.ProviderAuthorities.Contains(authority))
            {
                throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            }
            var path = file.AbsolutePath;
            foreach (var (name, root) in Roots(context))
            {
                if (path.StartsWith(root + Path.DirectorySeparatorChar))
                {
                    var relative = path.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                    return Android.Net.Uri.Parse($"content://{authority}/{name}/{Uri.EscapeUriString(relative)}");
                }
            }
            throw new ArgumentException("Failed to find configured root that contains " + path);
        }

        /// <summary>The file a FileProvider URI names; null when it is not one.</summary>
        internal static string PathFor(Android.Net.Uri uri)
        {
            if (uri.Scheme != "content" || !Phone.Package.ProviderAuthorities.Contains(uri.Authority)) return null;
            var segments = uri.PathSegments;
            if (segments.Count < 2) return null;
            foreach (var (name, root) in Roots(Phone.ApplicationContext))
            {
                var path = Path.GetFullPath(Path.Combine(root, string.Join("/", System.Linq.Enumerable.Skip(segments, 1))));
                if (name == segments[0]) return path.StartsWith(root + Path.DirectorySeparatorChar) ? path : null;
            }
            return null;
        }

        // Cache first: it lies inside the files folder here.
        private static (string name, string root)[] Roots(Context context)
            => new[] { ("cache", context.CacheDir.AbsolutePath), ("files", context.FilesDir.AbsolutePath) };
    }
}

namespace Android.Content
{
    /// <summary>Stand-in for Android.Content.ContentProvider, the base of FileProvider.</summary>
    public abstract class ContentProvider : Java.Lang.Object
    {
    }
}
