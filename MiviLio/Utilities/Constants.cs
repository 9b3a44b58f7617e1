/*
 * Fixed values for the app: language names and codes, gallery type IDs and icons, website and web
 * service addresses, Google sign-in settings, EXIF orientation values, local file names and the
 * cache lifetime. Every address is built by appending to Site. Site is read when the type is first
 * initialized, so changing the environment variable later has no effect on a running process.
 */
namespace MiviLio.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// Site root of the website and web service, from the environment variable MIVILIO_SITE
        /// when it is set; it ends with a slash.
        /// </summary>
        public static readonly string Site = System.Environment.GetEnvironmentVariable("MIVILIO_SITE") ?? "https://www.homepage.example/";

        /// <summary>
        /// Name is written in the language itself, and Code is the ISO 639-1 two-letter code.
        /// </summary>
        public static class Language
        {
            public static class English
            {
                public const string Name = "English";
                public const string Code = "en";
            }

            public static class German
            {
                public const string Name = "Deutsch";
                public const string Code = "de";
            }

            public static class Spanish
            {
                public const string Name = "Español";
                public const string Code = "es";
            }
        }

        public static class GalleryType
        {
            public static class ID
            {
                /// <summary>
                /// The gallery converters compare these IDs as text, so the values they match are
                /// "1" and "2".
                /// </summary>
                public const long Images = 1;
                public const long Videos = 2;
            }

            /// <summary>
            /// ImageSource.FromFile loads these by file name, so the app's image resources must
            /// include files with exactly these names.
            /// </summary>
            public static class Icon
            {
                public const string Images = "ic_image.png";
                public const string Videos = "ic_videocam.png";
            }
        }

        public static class Website
        {
            public static readonly string Url = Site;
            public static readonly string SvgIcons = Site + "Content/Images/SvgIcons/";
            public static readonly string AppAuthenticationContext = Site + "Restricted/LoginByTicket";

            /// <summary>
            /// Each SSO link points to LoginByTicket with a URL-encoded ReturnUrl (%2f is '/', %3F
            /// is '?' and %3D is '=') and ends with "singleSignOnTicket=", so the ticket is
            /// appended directly. Create links use ID 0. For example,
            /// string.Format(TimelineEditFormatSsoLink, 42) plus the ticket returns to
            /// /Timeline/Edit/42; only the Format variants hold the {0} placeholder.
            /// </summary>
            public static readonly string TimelineCreateSsoLink = Site + "Restricted/LoginByTicket?ReturnUrl=%2fTimeline%2fEdit%2f0&singleSignOnTicket=";
            public static readonly string TimelineEditFormatSsoLink = Site + "Restricted/LoginByTicket?ReturnUrl=%2fTimeline%2fEdit%2f{0}&singleSignOnTicket=";

            public static readonly string GalleryCreateSsoLink = Site + "Restricted/LoginByTicket?ReturnUrl=%2fRestricted%2fManageGalleryEntries%2f0&singleSignOnTicket=";
            public static readonly string ManageFileEditFormatSsoLink = Site + "Restricted/LoginByTicket?ReturnUrl=%2fRestricted%2fManageFiles%2f%3FfileID%3D{0}&singleSignOnTicket=";

            public static readonly string TextMessageCreateSsoLink = Site + "Restricted/LoginByTicket?ReturnUrl=%2fTextMessage%2fDetails%2f0&singleSignOnTicket=";
            public static readonly string TextMessageEditFormatSsoLink = Site + "Restricted/LoginByTicket?ReturnUrl=%2fTextMessage%2fDetails%2f{0}&singleSignOnTicket=";



            /// <summary>
            /// Same ticket pattern with no ID, returning to the user's session list.
            /// </summary>
            public static readonly string UserSessions = Site + "Restricted/LoginByTicket?ReturnUrl=%2fuser%2fsessions&singleSignOnTicket=";
            /// <summary>
            /// Plain page address that needs no ticket.
            /// </summary>
            public static readonly string Gdpr = Site + "Gdpr";
        }

        public static class Sharing
        {
            public const string Authority = "com.homepage.app.homefolder.ShareFile.provider";
            /// <summary>
            /// Shared file names are built from an identifier and an extension, for example
            /// "MiviLioShare_7.jpg".
            /// </summary>
            public const string ShareNameFormat = "MiviLioShare_{0}.{1}";
        }
        public static class WebService
        {
            /// <summary>
            /// The media and Authenticate addresses end with a slash, so an ID or path segment can
            /// be appended directly.
            /// </summary>
            public static readonly string Address = Site + "api/Endpoint/";
            public static readonly string Thumbnail = Site + "api/Endpoint/Thumbnail/";
            public static readonly string Image = Site + "api/Endpoint/Image/";
            public static readonly string Video = Site + "api/Endpoint/Video/";
            public static readonly string Authenticate = Site + "api/Endpoint/Authenticate/";
            public const string JsonMediaType = "application/json";
            public const string AuthorizationHeader = "Authorization";
            public const string AuthorizationType = "Bearer";
            /// <summary>
            /// This format gives the full header value, so token abc becomes "Bearer abc";
            /// AuthorizationType is the scheme alone, for APIs that take the scheme and the token
            /// separately.
            /// </summary>
            public const string AuthorizationContentFormat = "Bearer {0}";
        }

        public static class Authentication
        {
            /// <summary>
            /// The Android redirect URI uses this scheme, so the two must change together. A URI
            /// scheme takes no underscore, so the client ID stands here in lower case with hyphens.
            /// </summary>
            public const string AndroidDataScheme = "com.googleusercontent.apps.your-google-client-id";
            /// <summary>
            /// OAuth 2.0 settings for Google sign-in, which asks only for the email scope.
            /// </summary>
            internal const string Scope = "https://www.googleapis.com/auth/userinfo.email";
            internal const string AuthorizeUrl = "https://accounts.google.com/o/oauth2/auth";
            internal const string AccessTokenUrl = "https://www.googleapis.com/oauth2/v4/token";
            internal const string UserInfoUrl = "https://openidconnect.googleapis.com/v1/userinfo";
            internal const string ClientID = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
            internal const string iOSRedirectUrl = "NOTSET:/oauth2redirect";
            /// <summary>
            /// This is a compile-time concatenation, so it becomes the Android scheme followed by
            /// ":/oauth2redirect", with a single slash.
            /// </summary>
            internal const string AndroidRedirectUrl = AndroidDataScheme + ":/oauth2redirect";
            /// <summary>
            /// Name of the standard OAuth 2.0 response field that holds the access token.
            /// </summary>
            internal const string AccesTokenParameter = "access_token";

            public static class Roles
            {
                /// <summary>
                /// Role name of the kind IsInRole takes.
                /// </summary>
                internal const string Admin = "Admin";
            }
        }

        public static class Image
        {
            /// <summary>
            /// These match the EXIF orientation tag values; the mirrored values 2, 4, 5 and 7 have
            /// no constant here.
            /// </summary>
            public const int AndroidImageOrintationNormal = 1;
            public const int AndroidImageOrintationRotate180 = 3;
            public const int AndroidImageOrintationRotate90 = 6;
            public const int AndroidImageOrintationRotate270 = 8;
        }

        public static class IO
        {
            /// <summary>
            /// Bare folder and file names rather than full paths.
            /// </summary>
            public const string FullImagePath = "FullImages";
            public const string ThumbnailPath = "Thumbnails";
            public const string DatabaseName = "Cache.db3";
        }

        public static class Cache
        {
            /// <summary>
            /// Sixty seconds, so cached data counts as fresh for one minute by default.
            /// </summary>
            public const int DefaultCacheTimeInSeconds = 60;
        }
    }
}
