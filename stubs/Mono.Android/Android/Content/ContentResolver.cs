// Stand-in for Android.Content.ContentResolver over the device's providers: the media store
// (files given to the device), the app's FileProvider and file: URIs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Android.Provider;
using Android.StandIn;
using Android.Support.V4.Content;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        private static readonly string[] MediaColumns =
            { BaseColumns.Id, MediaStore.MediaColumns.Data, MediaStore.MediaColumns.DisplayName, MediaStore.MediaColumns.MimeType, MediaStore.MediaColumns.Size };

        /// <summary>
        /// Rows of the media store for a media URI; the selection takes "column=?" with one argument.
        /// A FileProvider URI answers its display name and size only. Null for an unknown provider.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The sortOrder argument is ignored here, so rows come in store order, whereas
            // Android's providers sort by it.
            var columns = projection ?? MediaColumns;
            var cursor = new MatrixCursor(columns);
            var rows = Phone.MediaRows(uri);
            if (rows != null)
            {
                if (!string.IsNullOrWhiteSpace(selection))
                {
                    var parts = selection.Split('=');
                    var column = parts[0].Trim();
                    // Only "column=?" with one argument is accepted, and anything else throws
                    // ArgumentException, whereas Android passes any SQL where clause to the
                    // provider.
                    if (parts.Length != 2 || parts[1].Trim() != "?" || selectionArgs == null || selectionArgs.Length != 1)
                    {
                        throw new ArgumentException("Unsupported selection: " + selection);
                    }
                    rows = rows.Where(row => Value(row.Id, row.Path, row.MimeType, column)?.ToString() == selectionArgs[0]).ToList();
                }
                foreach (var row in rows)
                {
                    cursor.AddRow(columns.Select(column => Value(row.Id, row.Path, row.MimeType, column)).ToArray());
                }
                return cursor;
            }
            var path = FileProvider.PathFor(uri);
            if (path == null) return null;
            var known = columns.Where(c => c == MediaStore.MediaColumns.DisplayName || c == MediaStore.MediaColumns.Size).ToArray();
            cursor = new MatrixCursor(known);
            cursor.AddRow(known.Select(column => Value(0, path, null, column)).ToArray());
            return cursor;
        }

        private static object Value(long id, string path, string mimeType, string column)
        {
            switch (column)
            {
                case BaseColumns.Id: return id;
                case MediaStore.MediaColumns.Data: return path;
                case MediaStore.MediaColumns.DisplayName: return Path.GetFileName(path);
                case MediaStore.MediaColumns.MimeType: return mimeType;
                case MediaStore.MediaColumns.Size: return new FileInfo(path).Length;
                default: return null;
            }
        }

        /// <summary>The MIME type of the content, by the file's extension.</summary>
        public string GetType(Android.Net.Uri uri)
        {
            var rows = Phone.MediaRows(uri);
            if (rows != null)
            {
                return rows.Count == 1 && long.TryParse(uri.LastPathSegment, out _) ? rows[0].MimeType : null;
            }
            // A file: URI gets a type from its extension here, whereas Android's
            // ContentResolver.GetType gives null for a URI that is not content:.
            var path = PathOf(uri);
            return path == null ? null : Phone.MediaType(path);
        }

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            var path = PathOf(uri);
            if (path == null || !File.Exists(path)) throw new FileNotFoundException("No content provider: " + uri);
            return File.OpenRead(path);
        }

        private static string PathOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            var rows = Phone.MediaRows(uri);
            if (rows != null) return rows.Count == 1 && long.TryParse(uri.LastPathSegment, out _) ? rows[0].Path : null;
            return FileProvider.PathFor(uri);
        }
    }
}
