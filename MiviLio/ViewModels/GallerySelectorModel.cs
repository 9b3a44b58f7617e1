/*
 * One selectable gallery row in a chooser. ID carries the gallery ID, and Selected is counted for
 * the button text and collected into the upload's gallery list.
 */
using PeldaRen.Entities.Shared.Endpoint;

namespace MiviLio.ViewModels
{
    public class GallerySelectorModel : BaseViewModel
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set { SetProperty(ref _selected, value); }
        }

        private long _id;
        public long ID
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public GallerySelectorModel() : base(null)
        {
        }
    }
}
