/*
 * Shows one timeline entry in a list cell and handles the user's actions on it. When the binding
 * context changes, the cell fills its labels, picks a border color from the entry's bullet class
 * and shows a thumbnail only when a file is attached. Tapping the thumbnail opens an image or
 * video viewer, depending on the file's content type. Admins also get an Edit context action that
 * opens the entry's web edit page. Both handlers read the entry from the binding context when they
 * run, so a reused cell acts on its current entry.
 */
using FFImageLoading.Forms;
using MiviLio.Models;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiviLio.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelineEntryViewCell : ViewCell
    {
        public TimelineEntryViewCell()
        {
            InitializeComponent();

            // The tap command does nothing when the cell is not bound to an entry or the entry has
            // no file.
            Image.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(obj =>
                {
                    if (!(BindingContext is TimelineEntry entry))
                        return;

                    if (!entry.FileID.HasValue)
                        return;

                    MenuItemType menuItemType;
                    BaseViewModel viewmodel;

                    var galleryContent = new GalleryContent
                    {
                        FileID = entry.FileID.Value,
                        Caption = entry.Title,
                        ContentType = Convert.ToInt32(entry.FileContentTypeID.Value),
                    };

                    // Any content type not recognized as an image is opened as a video.
                    if (ContentTypeUtility.IsImage((ContentType)entry.FileContentTypeID.Value))
                    {
                        menuItemType = MenuItemType.Image;
                        viewmodel = new ImageViewModel(galleryContent);
                    }
                    else
                    {
                        menuItemType = MenuItemType.Video;
                        viewmodel = new VideoViewModel(galleryContent);
                    }

                    var navigationService = DependencyService.Get<INavigationService>();
                    navigationService.PushTo(menuItemType, viewmodel);
                })
            });

            // The admin check runs once, at construction, so the Edit action follows the role the
            // user had when the cell was created.
            if (AuthenticationUtility.IsInAdminRole())
            {
                this.ContextActions.Add(new MenuItem { Text = AppResources.Edit, CommandParameter = this, Command = new Command(ExecuteEdit) });
            }
        }

        private void ExecuteEdit()
        {
            if (!(BindingContext is TimelineEntry entry))
                return;

            var navigationService = DependencyService.Get<INavigationService>();

            // The entry's ID is inserted into the edit link format before navigating.
            navigationService.NavigateToPage(string.Format(Utilities.Constants.Website.TimelineEditFormatSsoLink, entry.ID), true);
        }

        protected override void OnBindingContextChanged()
        {
            // A context that is not an entry leaves the previous content shown and skips the base
            // call.
            if (!(BindingContext is TimelineEntry entry))
                return;

            Title.Text = entry.Title;
            Date.Text = DateTimeUtility.ToLongString(entry.EntryDatetime);
            Message.Text = entry.Text;

            // An unknown or missing bullet class falls back to the blue default.
            EntryFrame.BorderColor = entry.BulletClass switch
            {
                "green" => Color.FromHex("75ce66"),
                "red" => Color.FromHex("c03b44"),
                "purple" => Color.FromHex("b200ff"),
                "yellow" => Color.FromHex("f0ca45"),
                _ => Color.FromHex("0094ff"),
            };

            if (entry.FileID == null)
            {
                Image.IsVisible = false;
            }
            else
            {
                Image.IsVisible = true;
                // The thumbnail address is the service's thumbnail URL with the file ID appended
                // as text.
                Image.Source = Utilities.Constants.WebService.Thumbnail + entry.FileID;
            }

            // Showing or hiding the image changes the cell height, so the cell is remeasured after
            // its content is set.
            this.ForceUpdateSize();

            base.OnBindingContextChanged();
        }
    }
}
