// Stand-in for the MiviLio server's media handling: drawn pictures and videos, sizes, scaling and JPEG encoding (SkiaSharp, MetadataExtractor).
using System;
using System.IO;
using System.Linq;
using System.Text;
using MetadataExtractor;
using MetadataExtractor.Formats.QuickTime;
using PeldaRen.Entities.Shared;
using PeldaRen.Utilities.Shared;
using SkiaSharp;

namespace MiviLio.Backend
{
    public static class Media
    {
        /// <summary>A JPEG of the given size: the colour with a light disc in the middle.</summary>
        public static byte[] Picture(int width, int height, string color)
        {
            using (var bitmap = new SKBitmap(width, height))
            {
                using (var canvas = new SKCanvas(bitmap))
                using (var paint = new SKPaint { Color = SKColors.White.WithAlpha(150), IsAntialias = true })
                {
                    canvas.Clear(SKColor.Parse(color));
                    canvas.DrawCircle(width / 2f, height / 2f, Math.Min(width, height) / 4f, paint);
                }
                return Jpeg(bitmap, Constants.Image.ImageQuality);
            }
        }

        /// <summary>
        /// A small MP4-shaped blob: an ftyp box, a moov box whose movie and track headers give the
        /// length and size, and an mdat box whose bytes follow from the arguments.
        /// </summary>
        public static byte[] Video(long id, int width, int height, int seconds)
        {
            var ftyp = Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\u0002\0isomiso2mp41"));
            var matrix = Concat(Int(0x10000), new byte[12], Int(0x10000), new byte[12], Int(0x40000000));
            // Version and flags, created, modified, time scale (ms), duration, rate 1.0, volume 1.0, ...
            var mvhd = Box("mvhd", Concat(new byte[12], Int(1000), Int(seconds * 1000), Int(0x10000), new byte[] { 1, 0 }, new byte[10], matrix, new byte[24], Int(2)));
            // Version, flags (enabled, in movie), created, modified, track 1, reserved, duration, ..., width and height (16.16).
            var tkhd = Box("tkhd", Concat(new byte[] { 0, 0, 0, 3 }, new byte[8], Int(1), new byte[4], Int(seconds * 1000), new byte[16], matrix, Int(width << 16), Int(height << 16)));
            var payload = new byte[2048];
            new Random((int)id * 7919 + width * 31 + height).NextBytes(payload);
            return Concat(ftyp, Box("moov", Concat(mvhd, Box("trak", tkhd))), Box("mdat", payload));
        }

        /// <summary>"WxH" of an image (as SkiaSharp decodes it) or a video (its track header); null when unknown.</summary>
        public static string Dimensions(byte[] content, ContentType type)
        {
            if (type == ContentType.Image)
            {
                using (var codec = SKCodec.Create(new SKMemoryStream(content)))
                    return codec == null ? null : codec.Info.Width + "x" + codec.Info.Height;
            }
            try
            {
                var track = QuickTimeMetadataReader.ReadMetadata(new MemoryStream(content)).OfType<QuickTimeTrackHeaderDirectory>()
                    .FirstOrDefault(t => t.TryGetInt32(QuickTimeTrackHeaderDirectory.TagWidth, out var w) && w > 0);
                return track == null ? null : track.GetInt32(QuickTimeTrackHeaderDirectory.TagWidth) + "x" + track.GetInt32(QuickTimeTrackHeaderDirectory.TagHeight);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte[] Int(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(part => part).ToArray();

        private static byte[] Box(string type, byte[] body)
        {
            var box = new byte[body.Length + 8];
            var size = box.Length;
            box[0] = (byte)(size >> 24); box[1] = (byte)(size >> 16); box[2] = (byte)(size >> 8); box[3] = (byte)size;
            Encoding.ASCII.GetBytes(type).CopyTo(box, 4);
            body.CopyTo(box, 8);
            return box;
        }

        /// <summary>
        /// The image scaled with ProportionUtility so its longer side is maxSize, as JPEG;
        /// onlyShrink leaves smaller images as they are. Null when the bytes are no image.
        /// </summary>
        public static byte[] Scale(byte[] image, int maxSize, int quality, bool onlyShrink)
        {
            using (var source = SKBitmap.Decode(image))
            {
                if (source == null)
                    return null;
                if (onlyShrink && Math.Max(source.Width, source.Height) <= maxSize)
                    return image;
                var size = ProportionUtility.GetRelativeProportion(new Proportion(source.Width, source.Height), new Proportion(maxSize, maxSize));
                using (var scaled = source.Resize(new SKImageInfo(size.Width, size.Height), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)))
                {
                    return Jpeg(scaled, quality);
                }
            }
        }

        private static byte[] Jpeg(SKBitmap bitmap, int quality)
        {
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
            {
                return data.ToArray();
            }
        }
    }
}
