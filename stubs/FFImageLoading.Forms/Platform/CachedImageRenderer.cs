// Stand-in for FFImageLoading.Forms.Platform.CachedImageRenderer (Android): Init makes CachedImage
// views load their sources, as the registered renderer does on a device.
namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        /// <summary>Whether Init ran; before it no CachedImage is rendered, so none loads.</summary>
        public static bool IsInitialized { get; private set; }

        public static void Init(bool? enableFastRenderer)
        {
            IsInitialized = true;
        }
    }
}
