/*
 * Sorts media into image, video or unknown using a MIME type string, a file name's extension, or a
 * ContentType value or its int. The string checks lower-case their input and compare it with
 * Constants.ContentTypes or Constants.ContentExtensions. GetContentType chains the string IsImage
 * and IsVideo checks.
 */
using System.IO;
using PeldaRen.Entities.Shared;

namespace PeldaRen.Utilities.Shared
{
	public static class ContentTypeUtility
	{
		#region Methods

		/// <summary>
		/// MIME types are tested for image before video; any type matching neither list gives
		/// Unknown.
		/// </summary>
		public static ContentType GetContentType(string contentType)
		{
			if (IsImage(contentType))
				return ContentType.Image;

			if (IsVideo(contentType))
				return ContentType.Video;

			return ContentType.Unknown;
		}

		public static ContentType GetContentTypeByExtension(string fileName)
		{
			// Case is folded and the leading dot removed, so "Photo.JPG" matches "jpg"; a name
			// with no extension falls to Unknown.
			switch (Path.GetExtension(fileName)?.ToLower()?.TrimStart('.'))
			{
				case Constants.ContentExtensions.Jpg:
				case Constants.ContentExtensions.Jpeg:
				case Constants.ContentExtensions.Png:
				case Constants.ContentExtensions.Bmp:
					return ContentType.Image;
				case Constants.ContentExtensions.Mp4:
					return ContentType.Video;
				default:
					return ContentType.Unknown;
			}
		}

		#region Video

		public static bool IsVideo(this ContentType contentType)
		{
			return ContentType.Video == contentType;
		}

		/// <summary>
		/// The int is cast without a range check. A value that matches no enum member simply
		/// compares unequal and gives false.
		/// </summary>
		public static bool IsVideo(int contentType)
		{
			return IsVideo((ContentType) contentType);
		}

		/// <summary>
		/// Only "video/mp4" is recognised, in any letter case. A null string throws at ToLower, and
		/// so does GetContentType on null.
		/// </summary>
		public static bool IsVideo(string contentType)
		{
			if (contentType.ToLower() == Constants.ContentTypes.Mp4)
				return true;

			return false;
		}

		#endregion

		#region Image

		public static bool IsImage(this ContentType contentType)
		{
			return ContentType.Image == contentType;
		}

		public static bool IsImage(int contentType)
		{
			return IsImage((ContentType) contentType);
		}

		/// <summary>
		/// The whole string must match. A value with parameters, such as "image/png; charset=x",
		/// returns false.
		/// </summary>
		public static bool IsImage(string contentType)
		{
			switch (contentType.ToLower())
			{
				case Constants.ContentTypes.Jpg:
				case Constants.ContentTypes.Jpeg:
				case Constants.ContentTypes.Png:
				case Constants.ContentTypes.Bmp:
					return true;
				default:
					return false;
			}
		}

		#endregion

		#endregion
	}
}
