/*
 * Resizes encoded image bytes within a maximum width, height and quality, and reads their
 * Metadata.
 */
using PeldaRen.Entities.Shared.Endpoint;

namespace MiviLio.Services
{
    public interface IImageService
    {
        byte[] ResizeImage(byte[] image, int maxWidth, int maxHeight, int imageQuality);

        Metadata GetMetadata(byte[] image);
    }
}
