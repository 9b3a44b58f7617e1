// Stand-in for FFImageLoading.Work.ImageInformation: what a load found.
namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public string Path { get; set; }

        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }
    }
}
