// Stand-in for Android.Graphics Bitmap, BitmapFactory and Matrix, handed on to SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Pixels { get; private set; }

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        /// <summary>
        /// After Recycle, Width and Height throw NullReferenceException here, whereas Android still
        /// answers the old size and logs a warning.
        /// </summary>
        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        public bool IsRecycled => Pixels == null;

        public void Recycle()
        {
            Pixels?.Dispose();
            Pixels = null;
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Pixels))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight, src.Pixels.ColorType, src.Pixels.AlphaType), sampling));
        }

        /// <summary>
        /// The source's (x, y, width, height) part drawn through the matrix; the result is as large
        /// as the transformed part's bounds.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // A new bitmap is always made here, whereas Android returns the immutable source
            // itself when the part is the whole bitmap and the matrix is null or identity.
            var matrix = m?.Value ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), source.Pixels.ColorType, source.Pixels.AlphaType);
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source.Pixels))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(matrix);
                var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), sampling);
            }
            return new Bitmap(result);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
            public static readonly CompressFormat Webp = new CompressFormat(SKEncodedImageFormat.Webp);

            private CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }
        }
    }

    public class BitmapFactory
    {
        /// <summary>Null when the bytes are no image, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var pixels = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return pixels == null ? null : new Bitmap(pixels);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value = SKMatrix.Identity;

        /// <summary>Rotates about the origin after the current transform.</summary>
        public bool PostRotate(float degrees)
        {
            Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}
