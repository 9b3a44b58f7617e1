// Stand-in for the MiviLio server's media handling: drawn pictures, scaling and JPEG encoding (SkiaSharp).
using System;
using System.Text;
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

        /// <summary>A small MP4-shaped blob: an ftyp box and an mdat box whose bytes follow from the arguments.</summary>
        public static byte[] Video(long id, int width, int height)
        {
            var ftyp = Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\u0002\0isomiso2mp41"));
            var payload = new byte[2048];
            new Random((int)id * 7919 + width * 31 + height).NextBytes(payload);
            var mdat = Box("mdat", payload);
            var all = new byte[ftyp.Length + mdat.Length];
            ftyp.CopyTo(all, 0);
            mdat.CopyTo(all, ftyp.Length);
            return all;
        }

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
