// Stand-in for Android.Provider.MediaStore and BaseColumns: the media tables' URIs and columns.
namespace Android.Provider
{
    public static class BaseColumns
    {
        public const string Id = "_id";
    }

    public sealed class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
            public const string DisplayName = "_display_name";
            public const string MimeType = "mime_type";
            public const string Size = "_size";
        }

        public sealed class Images
        {
            public sealed class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }

        public sealed class Video
        {
            public sealed class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }
    }
}
