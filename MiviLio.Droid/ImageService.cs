/*
 * Reads photo metadata and makes resized JPEG copies for shared code. GetMetadata fills a Metadata
 * object with EXIF GPS coordinates and capture time, swallowing failures so that a partly filled
 * or empty object comes back. ResizeImage reads the EXIF orientation, scales the decoded bitmap to
 * a size that fits the requested bounds, rotates it upright and compresses it as JPEG, recycling
 * bitmaps it no longer needs.
 */
using System;
using System.Globalization;
using System.IO;
using Android.Graphics;
using Android.Media;
using MiviLio.Services;
using PeldaRen.Entities.Shared;
using PeldaRen.Utilities.Shared;
using Exception = System.Exception;
using Metadata = PeldaRen.Entities.Shared.Endpoint.Metadata;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.ImageService))]

namespace MiviLio.Droid
{
    public class ImageService : IImageService
    {
        #region Constants

        private const string LatitudeReferenceSouth = "S";
        private const string LongitudeReferenceWest = "W";

        #endregion

        /// <summary>
        /// ExifInterface reads all tags while it is constructed, so the memory stream over the
        /// image bytes can be disposed as soon as the constructor returns.
        /// </summary>
        private ExifInterface GetExifInterface(byte[] image)
        {
            using (var stream = new MemoryStream(image))
            {
                return new ExifInterface(stream);
            }
        }

        public Metadata GetMetadata(byte[] image)
        {
            var metadata = new Metadata();

            // The outer catch covers bytes the EXIF parser rejects. Each handler also has its own
            // catch, so a failed GPS read still lets the date be read.
            try
            {
                var exifInterface = GetExifInterface(image);

                HandleGps(metadata, exifInterface);
                HandleDateTaken(metadata, exifInterface);
            }
            catch (Exception)
            {
                // ignored
            }

            return metadata;
        }

        private static void HandleDateTaken(Metadata metadata, ExifInterface exifInterface)
        {
            try
            {
                // EXIF stores camera-local time with no zone, so the parsed value has
                // DateTimeKind.Unspecified. The capture date comes first; the modification date
                // stands in only where a photo has none.
                var dateTimeString = exifInterface.GetAttribute(ExifInterface.TagDatetimeOriginal)
                    ?? exifInterface.GetAttribute(ExifInterface.TagDatetime);
                // Any text not in the EXIF layout, with colons inside the date, fails
                // TryParseExact and leaves Taken unset instead of throwing.
                if (!string.IsNullOrWhiteSpace(dateTimeString) && DateTime.TryParseExact(
                        dateTimeString,
                        @"yyyy:MM:dd HH:mm:ss",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out var dateTaken))
                {
                    metadata.Taken = dateTaken;
                }
            }
            catch
            {
                metadata.Taken = null;
            }
        }

        private static void HandleGps(Metadata metadata, ExifInterface exifInterface)
        {
            try
            {
                var latitude = exifInterface.GetAttribute(ExifInterface.TagGpsLatitude);
                var latitudeRef = exifInterface.GetAttribute(ExifInterface.TagGpsLatitudeRef);
                var longitude = exifInterface.GetAttribute(ExifInterface.TagGpsLongitude);
                var longitudeRef = exifInterface.GetAttribute(ExifInterface.TagGpsLongitudeRef);

                // A coordinate is set only when both its value and its hemisphere reference are
                // present; otherwise that field is left untouched.
                if (!string.IsNullOrWhiteSpace(latitude) && !string.IsNullOrWhiteSpace(latitudeRef))
                {
                    metadata.Latitude = ConvertToDegree(latitude);
                    // Equals compares ordinally and case-sensitively, so only an upper-case S
                    // flips the sign. N or any other value keeps the latitude positive.
                    if (LatitudeReferenceSouth.Equals(latitudeRef))
                    {
                        metadata.Latitude *= -1;
                    }
                }

                if (!string.IsNullOrWhiteSpace(longitude) && !string.IsNullOrWhiteSpace(longitudeRef))
                {
                    metadata.Longitude = ConvertToDegree(longitude);
                    if (LongitudeReferenceWest.Equals(longitudeRef))
                    {
                        metadata.Longitude *= -1;
                    }
                }
            }
            catch
            {
                // A malformed rational makes ConvertToDegree throw, and both fields are cleared
                // then. This means a latitude is never returned when the longitude after it
                // failed.
                metadata.Latitude = null;
                metadata.Longitude = null;
            }
        }

        /// <summary>
        /// Turns an EXIF string of three rationals for degrees, minutes and seconds into decimal
        /// degrees. Example: "40/1,26/1,4644/100" gives 40 + 26/60 + 46.44/3600 = 40.446233. Fewer
        /// than three parts, or a part without a slash, makes an index throw. A zero denominator
        /// yields infinity or NaN rather than an exception.
        /// </summary>
        private static double ConvertToDegree(string degreeMinuteSecondString)
        {
            var dms = degreeMinuteSecondString.Split(new[] { "," }, 3, StringSplitOptions.None);

            var degreeString = dms[0].Split(new[] { "/" }, 2, StringSplitOptions.None);
            var d = Convert.ToDouble(degreeString[0], CultureInfo.InvariantCulture);
            var d2 = Convert.ToDouble(degreeString[1], CultureInfo.InvariantCulture);
            var aboveComma = d / d2;

            var minuteString = dms[1].Split(new[] { "/" }, 2, StringSplitOptions.None);
            var m = Convert.ToDouble(minuteString[0], CultureInfo.InvariantCulture);
            var m2 = Convert.ToDouble(minuteString[1], CultureInfo.InvariantCulture);
            var behindComma = m / m2;

            var secondString = dms[2].Split(new[] { "/" }, 2, StringSplitOptions.None);
            var s = Convert.ToDouble(secondString[0], CultureInfo.InvariantCulture);
            var s2 = Convert.ToDouble(secondString[1], CultureInfo.InvariantCulture);
            var behindCommaSeconds = s / s2;

            return aboveComma + ((behindComma / 60) + (behindCommaSeconds / 3600));
        }

        /// <summary>
        /// Maps the EXIF orientation tag to the degrees that RotateImage turns the bitmap by.
        /// </summary>
        private int GetRotation(byte[] image)
        {
            var exifInterface = GetExifInterface(image);
            // A missing tag defaults to Normal. Mirrored orientations also map to 0.
            var orientation = exifInterface.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

            switch (orientation)
            {
                case (int)Android.Media.Orientation.Rotate90:
                    return 90;
                case (int)Android.Media.Orientation.Rotate180:
                    return 180;
                case (int)Android.Media.Orientation.Rotate270:
                    return 270;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The orientation is read from the original bytes before decoding, because BitmapFactory
        /// ignores the tag and the JPEG written at the end carries no EXIF.
        /// </summary>
        public byte[] ResizeImage(byte[] image, int maxWidth, int maxHeight, int imageQuality)
        {
            var rotation = GetRotation(image);

            var bitmap = BitmapFactory.DecodeByteArray(image, 0, image.Length);
            var inputProportion = new Proportion(bitmap.Width, bitmap.Height);
            var maxProportion = new Proportion(maxWidth, maxHeight);
            var resultProportion = ProportionUtility.GetRelativeProportion(inputProportion, maxProportion);

            var result = ResizeImage(bitmap, resultProportion);
            bitmap.Recycle();

            // RotateImage returns its input unchanged when rotation is 0, so the scaled bitmap is
            // recycled only when a rotated copy has replaced it.
            var scaled = result;
            result = RotateImage(result, resultProportion, rotation);
            if (result != scaled)
            {
                scaled.Recycle();
            }

            using (var resultImage = new MemoryStream())
            {
                // Compression finishes before the bitmap is recycled. imageQuality is passed
                // straight to Android as the JPEG quality, which takes 0 to 100.
                result.Compress(Bitmap.CompressFormat.Jpeg, imageQuality, resultImage);
                result.Recycle();
                return resultImage.ToArray();
            }
        }

        private Bitmap ResizeImage(Bitmap originalImage, Proportion proportion)
            => Bitmap.CreateScaledBitmap(originalImage, proportion.Width, proportion.Height, true);

        /// <summary>
        /// For 90 and 270, CreateBitmap sizes the output to the rotated rectangle, so width and
        /// height come out swapped. proportion marks the source area, which is the whole scaled
        /// bitmap.
        /// </summary>
        private Bitmap RotateImage(Bitmap bitmap, Proportion proportion, int rotation)
        {
            if (rotation == 0)
            {
                return bitmap;
            }

            var matrix = new Matrix();

            if (rotation > 0)
            {
                matrix.PostRotate(rotation);
            }

            return Bitmap.CreateBitmap(bitmap, 0, 0, proportion.Width, proportion.Height, matrix, true);
        }
    }
}
