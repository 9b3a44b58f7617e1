/*
 * A list cell that shows a gallery item's thumbnail and opens it full screen when tapped. When the
 * binding context changes, the cell keeps the bound item, loads its thumbnail and colours its
 * background by media kind. Tapping the image pushes a modal image or video view model for that
 * item. Admins also get an Edit context action that opens the item's edit link.
 */
using FFImageLoading.Forms;

using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;

using Microsoft.Extensions.Options;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GalleryContentCell : ViewCell
    {
        /// <summary>
        /// Numeric content type for the cell. Both checks consult it before the item's own
        /// ContentType, so either one can mark the item as image or video.
        /// </summary>
        public static readonly BindableProperty ItemTypeProperty = BindableProperty.Create(nameof(ItemType), typeof(int), typeof(GalleryContentCell), 0);

        public int ItemType
        {
            get => (int)GetValue(ItemTypeProperty);
            set => SetValue(ItemTypeProperty, value);
        }

        /// <summary>
        /// Set from the binding context and read by the tap handler. It stays null until a
        /// GalleryContent is bound, so taps before then do nothing.
        /// </summary>
        public GalleryContent GalleryContent { get; set; }

        public GalleryContentCell()
        {
            InitializeComponent();

            Image.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(arg =>
                {
                    if (this.GalleryContent == null)
                    {
                        return;
                    }

                    Models.MenuItemType menuItemType;
                    ViewModels.BaseViewModel viewModel;

                    // Anything not recognised as an image goes to the video viewer.
                    if (ContentTypeUtility.IsImage(this.ItemType) || ContentTypeUtility.IsImage(this.GalleryContent.ContentType))
                    {
                        menuItemType = Models.MenuItemType.Image;
                        viewModel = new ViewModels.ImageViewModel(this.GalleryContent);
                    }
                    else
                    {
                        menuItemType = Models.MenuItemType.Video;
                        viewModel = new ViewModels.VideoViewModel(this.GalleryContent);
                    }

                    DependencyService.Get<Services.INavigationService>().PushModalTo(menuItemType, viewModel);
                })
            });

            // The role is checked once, when the cell is built, so the Edit action stays present
            // or absent for that cell's lifetime.
            if (Utilities.AuthenticationUtility.IsInAdminRole())
            {
                ContextActions.Add(new MenuItem
                {
                    Text = Resx.AppResources.Edit,
                    CommandParameter = this,
                    Command = new Command(ExecuteEdit)
                });
            }
        }

        private void ExecuteEdit()
        {
            // Reads the current binding context rather than the stored field, so the edit link
            // uses whatever item is bound now.
            var galleryContent = this.BindingContext as GalleryContent;

            if (galleryContent == null)
            {
                return;
            }

            DependencyService.Get<Services.INavigationService>().NavigateToPage(string.Format(Utilities.Constants.Website.ManageFileEditFormatSsoLink, galleryContent.FileID), true);
        }

        protected override void OnBindingContextChanged()
        {
            // Clears the previous thumbnail first, so a reused cell never shows the old image
            // while the new one loads.
            this.Image.Source = null;

            var galleryContent = this.BindingContext as GalleryContent;

            if (galleryContent == null)
            {
                return;
            }

            this.GalleryContent = galleryContent;
            // The thumbnail address is the service prefix plus the file ID, and the string is
            // converted implicitly to an image source.
            this.Image.Source = Utilities.Constants.WebService.Thumbnail + galleryContent.FileID;
            var isVideo = ContentTypeUtility.IsVideo(this.ItemType) || ContentTypeUtility.IsVideo(this.GalleryContent.ContentType);
            // Videos get the Accent colour. Everything else, including items that are neither
            // image nor video, gets the default background.
            this.container.BackgroundColor = (Color)(isVideo ? Application.Current.Resources["Accent"] : Application.Current.Resources["DefaultBackgroundColor"]);

            base.OnBindingContextChanged();
        }
    }
}
