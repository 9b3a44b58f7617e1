/*
 * Exposes a gallery video both as a URL, built from the video web-service base plus the item's
 * file ID, and as a URI video source for playback.
 */
using MiviLio.Views.Video;
using PeldaRen.Entities.Shared.Endpoint;

namespace MiviLio.ViewModels
{
    public class VideoViewModel : GalleryContentItemBaseViewModel
    {
        public override string Url => Utilities.Constants.WebService.Video + Item.FileID;
        /// <summary>
        /// A new source object is created each time this property is read.
        /// </summary>
        public VideoSource VideoSource => new UriVideoSource() { Uri = Url };
        public VideoViewModel(GalleryContent galleryContent) : base(galleryContent)
        {
        }
    }
}
