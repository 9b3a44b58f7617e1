// Stand-in for Android.Media.ExifInterface, handed on to MetadataExtractor: tags read in the
// constructor, answered as Android gives them (rationals as "n/d,n/d,n/d").
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace Android.Media
{
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagDatetime = "DateTime";
        public const string TagDatetimeOriginal = "DateTimeOriginal";
        public const string TagOrientation = "Orientation";
        public const string TagGpsLatitude = "GPSLatitude";
        public const string TagGpsLatitudeRef = "GPSLatitudeRef";
        public const string TagGpsLongitude = "GPSLongitude";
        public const string TagGpsLongitudeRef = "GPSLongitudeRef";

        private static readonly Dictionary<string, int> Tags = new Dictionary<string, int>
        {
            [TagDatetime] = ExifDirectoryBase.TagDateTime,
            [TagDatetimeOriginal] = ExifDirectoryBase.TagDateTimeOriginal,
            [TagOrientation] = ExifDirectoryBase.TagOrientation,
            [TagGpsLatitude] = GpsDirectory.TagLatitude,
            [TagGpsLatitudeRef] = GpsDirectory.TagLatitudeRef,
            [TagGpsLongitude] = GpsDirectory.TagLongitude,
            [TagGpsLongitudeRef] = GpsDirectory.TagLongitudeRef,
        };

        private readonly IReadOnlyList<MetadataExtractor.Directory> _directories;

        public ExifInterface(Stream inputStream)
        {
            // Unreadable or unknown image data makes MetadataExtractor throw here, whereas
            // Android's ExifInterface logs the failure and then answers null for every tag.
            _directories = ImageMetadataReader.ReadMetadata(inputStream);
        }

        /// <summary>The tag's value as text; null when the image lacks it.</summary>
        public string GetAttribute(string tag)
        {
            // Only the seven tags in the table are answered, and any other tag gives null, whereas
            // Android's ExifInterface reads every Exif tag it knows.
            if (!Tags.TryGetValue(tag, out var id)) return null;
            var gps = tag.StartsWith("GPS");
            var directory = _directories.FirstOrDefault(d => (gps ? d is GpsDirectory : d is ExifDirectoryBase && !(d is GpsDirectory)) && d.ContainsTag(id));
            if (directory == null) return null;
            var value = directory.GetObject(id);
            if (value is Rational[] rationals) return string.Join(",", rationals.Select(r => $"{r.Numerator}/{r.Denominator}"));
            if (value is Rational rational) return $"{rational.Numerator}/{rational.Denominator}";
            return value is StringValue text ? text.ToString() : directory.GetString(id);
        }

        public int GetAttributeInt(string tag, int defaultValue)
            => int.TryParse(GetAttribute(tag), out var value) ? value : defaultValue;
    }

    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }
}
