// Stand-in for FFImageLoading's TaskParameter extensions: the loaded image re-encoded with SkiaSharp.
using System.IO;
using System.Threading.Tasks;
using FFImageLoading.Work;
using SkiaSharp;

namespace FFImageLoading
{
    public static class TaskParameterExtensions
    {
        public static async Task<Stream> AsJPGStreamAsync(this TaskParameter parameters, int quality = 90)
        {
            // Unlike FFImageLoading, every TaskParameter setting but Path is ignored.
            var bytes = await ImageService.Instance.GetBytesAsync(parameters.Path).ConfigureAwait(false);
            using (var bitmap = SKBitmap.Decode(bytes))
            {
                if (bitmap == null)
                {
                    throw new InvalidDataException("Not an image: " + parameters.Path);
                }
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, quality))
                {
                    return new MemoryStream(data.ToArray());
                }
            }
        }
    }
}
