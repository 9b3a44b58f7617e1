/*
 * Shares one gallery item as an image. The share command marks the view busy and asks for storage
 * permission through a helper that takes three callbacks: granted, prompt with the reason, and
 * denied. Only the granted path loads the image from its URL, re-encodes it and hands it to the
 * platform share service. Exceptions that reach the command go to the base handler, and busy is
 * cleared on every exit.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading;
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared.Endpoint;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using AnalyticsCommon = Microsoft.AppCenter.Analytics.Analytics;

namespace MiviLio.ViewModels
{
    /// <summary>
    /// Single gallery image that can be shared as a JPEG file.
    /// </summary>
    public class ImageViewModel : GalleryContentItemBaseViewModel
    {
        public string Share { get; set; }
        /// <summary>
        /// The image endpoint and the file ID are joined with no separator, and the URL is rebuilt
        /// on each read from the current Item.
        /// </summary>
        public override string Url => Constants.WebService.Image + Item.FileID;
        public ICommand ShareItemCommand { get; set; }

        public ImageViewModel(GalleryContent galleryContent) : base(galleryContent)
        {
            Share = AppResources.Share;
            ShareItemCommand = new Command(async () => await ExecuteShareItemCommand());
        }

        private async Task ExecuteShareItemCommand()
        {
            IsBusy = true;

            try
            {
                // Sharing needs storage permission; the second callback prompts with the reason,
                // the third reports a denial.
                await PermissionUtility.Challenge(Permission.Storage,
                    async () =>
                    {
                        // The image is re-encoded as JPEG so it matches the "image/jpeg" type and
                        // ".jpg" name passed below.
                        using var stream = await ImageService.Instance.LoadUrl(Url).AsJPGStreamAsync();
                        // The factory returns the same stream each time, so it can be read only
                        // once.
                        var imageSource = ImageSource.FromStream(() => stream);

                        // The same resource text is passed as the first and third arguments. A
                        // null caption becomes an empty string. The file name is the share name
                        // format filled with the file ID and "jpg".
                        await DependencyService.Get<IShare>().ShareImage(
                            AppResources.ShareFile,
                            Item.Caption ?? string.Empty,
                            AppResources.ShareFile,
                            "image/jpeg",
                            Constants.Sharing.Authority,
                            string.Format(Constants.Sharing.ShareNameFormat, Item.FileID, "jpg"),
                            imageSource
                        );
                    },
                    () => PageUtility.SendPrompt<ImageViewModel>(
                        this,
                        new PromptData
                        {
                            Title = AppResources.PermissionRequired,
                            Message = AppResources.PermissionRequiredReason,
                            CancelText = AppResources.Okay
                        },
                        nameof(PromptData)),
                    () => PageUtility.SendPrompt<ImageViewModel>(
                        this,
                        new PromptData
                        {
                            Title = AppResources.PermissionDenied,
                            Message = AppResources.PermissionDeniedTryAgain,
                            CancelText = AppResources.Okay
                        },
                        nameof(PromptData))
                    );
            }
            catch (System.Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // This runs only after the whole permission flow has been awaited, so busy stays
                // set through the share or either prompt.
                IsBusy = false;
            }
        }
    }
}
