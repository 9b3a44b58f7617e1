using Xamarin.Forms;

namespace MiviLio.Views.Video
{
    /// <summary>
    /// Where a VideoPlayer takes its video from.
    /// </summary>
    public abstract class VideoSource : Element
    {
    }
}
