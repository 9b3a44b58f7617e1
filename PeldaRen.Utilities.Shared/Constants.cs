/*
 * Shared constant values, grouped into nested static classes: a day count for activities, role
 * names, media file extensions and their MIME types, push-notification hub settings, gallery
 * kinds, image and thumbnail size and quality values, reverse-geocoding request parts,
 * notification tags and upload part names. ContentTypeUtility matches file names and MIME strings
 * against the extension and type groups, and NominatimUtility builds its request URLs from the
 * Nominatim group.
 */
namespace PeldaRen.Utilities.Shared
{
	public static class Constants
	{
		public static class Activities
		{
			public const int SinceDays = 14;
		}

		public static class Authorization
		{
			public static class Roles
			{
				public const string Admin = "Admin";
				public const string Guest = "Guest";
			}
		}

		public static class ContentExtensions
		{
			public const string Jpeg = "jpeg";
			public const string Jpg = "jpg";
			public const string Png = "png";
			public const string Bmp = "bmp";
			public const string Mp4 = "mp4";
		}

		public static class ContentTypes
		{
			public const string Jpeg = "image/jpeg";
			public const string Jpg = "image/jpg";
			public const string Png = "image/png";
			public const string Bmp = "image/bmp";
			public const string Mp4 = "video/mp4";
		}

		public static class Firebase
		{
			public const string ListenConnectionString = "Endpoint=sb://notifications.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<shared-access-key>";

			public const string NotificationHubName = "MediaNotifications";

			public const string ChannelId = "MainChannel";
		}

		public static class GalleryType
		{
			public const string Images = "Images";
			public const string Videos = "Videos";
		}

		public static class Image
		{
			public const int ImageSize = 1200;
			public const int ImageQuality = 90;

			/// <summary>
			/// The thumbnail is half of ImageSize (600 against 1200) and uses a much lower quality
			/// value (40 against 90).
			/// </summary>
			public const int ThumbnailSize = 600;
			public const int ThumbnailQuality = 40;
		}

		public static class Nominatim
		{
			/// <summary>
			/// Server root, from the environment variable NOMINATIM_SERVER when it is set.
			/// </summary>
			public static readonly string Server = System.Environment.GetEnvironmentVariable("NOMINATIM_SERVER") ?? "https://nominatim.openstreetmap.org/";

			public const string UserAgent = "Mozilla/5.0 (compatible; geoclient.example, Reverse Geocoding Client - Contact: contact@geoclient.example)";

			public static readonly string BaseUrl = Server.TrimEnd('/') + "/reverse/?addressdetails=1&zoom=18";

			public static class Format
			{
				public const string Xml = "xml";
				/// <summary>
				/// The JSON format value is "jsonv2", not "json". GetUrlForRequest always asks for
				/// this one.
				/// </summary>
				public const string Json = "jsonv2";
			}

			public static class Parameter
			{
				public const string Format = "format";
				public const string Language = "accept-language";

				public const string Latitude = "lat";
				public const string Longitude = "lon";
			}
		}

		public static class NotificationTags
		{
			public const string General = "General";
		}

		public static class Upload
		{
			public const string Information = "Information";
			public const string Content = "Content";
		}
	}
}
