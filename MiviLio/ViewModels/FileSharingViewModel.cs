/*
 * Drives the share-files page. It loads galleries from DataService into two choosers, one for
 * images and one for videos, lets the user pick target galleries, then uploads each shared
 * temporary file and reports a result per file. SetPageContext must run before loading or
 * uploading, because the choosers it creates are read without null checks. ExecuteUploadCommand
 * sends each content type through HandleUploads and HandleUpload, which read, hash, check
 * uniqueness and send a file, while AddUpProgressbar and UpdateProgress move the two bars on the
 * main thread. ExecuteClearFileSharings releases the connectivity subscription made at
 * construction.
 */
using MiviLio.Entities;
using MiviLio.Resx;
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.Views;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiviLio.ViewModels
{
    public class FileSharingViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// Files to share. Each item's TemporaryPath is read on upload and deleted by
        /// ExecuteClearFileSharings, and its ContentType decides which upload pass and which
        /// chooser it belongs to.
        /// </summary>
        public List<FileSharing> FileSharingItems { get; set; } = new List<FileSharing>();

        public Command LoadItemsCommand { get; set; }

        public Command UploadCommand { get; set; }

        public Command ClearFileSharingsCommand { get; set; }

        /// <summary>
        /// Image chooser, created in SetPageContext; its selected gallery IDs go with every image
        /// upload.
        /// </summary>
        private GalleryChooserViewModel _imageGalleries;

        public GalleryChooserViewModel ImageGalleries
        {
            get { return _imageGalleries; }
            set
            {
                SetProperty(ref _imageGalleries, value);
            }
        }

        /// <summary>
        /// Video chooser, created in SetPageContext; its selected gallery IDs go with every video
        /// upload.
        /// </summary>
        private GalleryChooserViewModel _videoGalleries;

        public GalleryChooserViewModel VideoGalleries
        {
            get { return _videoGalleries; }
            set
            {
                SetProperty(ref _videoGalleries, value);
            }
        }

        public string UploadText { get; set; }

        public string UploadProgress { get; set; }

        public string StepProgress { get; set; }

        public string GallerySelection { get; set; }

        public string ProgressInfo { get; set; }

        public string Summary { get; set; }

        /// <summary>
        /// Status text: per-file progress messages during upload, then the joined upload results
        /// from DisplayResult.
        /// </summary>
        private string _result;

        public string Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        /// <summary>
        /// Turned off for the length of each HandleUploads pass; otherwise it follows connectivity.
        /// </summary>
        private bool _uploadEnabled;

        public bool UploadEnabled
        {
            get => _uploadEnabled;
            set
            {
                SetProperty(ref _uploadEnabled, value);
            }
        }

        /// <summary>
        /// Overall bar from 0 to 1, raised in quarter-file steps by AddUpProgressbar.
        /// </summary>
        private double _progress;

        public double Progress
        {
            get => _progress;

            set
            {
                SetProperty(ref _progress, value);
            }
        }

        /// <summary>
        /// Transfer fraction of the current file, set by UpdateProgress.
        /// </summary>
        private double _fileProgress;

        public double ProgressFile
        {
            get => _fileProgress;
            set
            {
                SetProperty(ref _fileProgress, value);
            }
        }

        /// <summary>
        /// Picks a resource text by the counts of image and video items; other content types are
        /// not counted. Counts of exactly 0 and 1 get fixed texts and larger counts are formatted
        /// in. For example, 1 image and 4 videos gives the 1xM format with 4, and 3 images with 2
        /// videos falls through to the NxM format with 3 and 2.
        /// </summary>
        public string FileSummary
        {
            get
            {
                var iCount = FileSharingItems.Count(item => item.ContentType == ContentType.Image);
                var vCount = FileSharingItems.Count(item => item.ContentType == ContentType.Video);
                if (iCount == 0 && vCount == 0)
                {
                    return AppResources.FileUploadSummary0x0;
                }

                if (iCount == 1 && vCount == 0)
                {
                    return AppResources.FileUploadSummary1x0;
                }

                if (iCount == 0 && vCount == 1)
                {
                    return AppResources.FileUploadSummary0x1;
                }

                if (iCount == 1 && vCount == 1)
                {
                    return AppResources.FileUploadSummary1x1;
                }

                if (iCount == 1 && vCount > 1)
                {
                    return string.Format(AppResources.FileUploadSummary1xMFormat, vCount);
                }

                if (iCount > 1 && vCount == 1)
                {
                    return string.Format(AppResources.FileUploadSummaryNx1Format, iCount);
                }

                if (iCount == 0 && vCount > 1)
                {
                    return string.Format(AppResources.FileUploadSummary0xMFormat, vCount);
                }

                if (iCount > 1 && vCount == 0)
                {
                    return string.Format(AppResources.FileUploadSummaryNx0Format, iCount);
                }

                return string.Format(AppResources.FileUploadSummaryNxMFormat, iCount, vCount);
            }
        }

        /// <summary>
        /// Galleries that start selected in the choosers in addition to auto-propagating ones;
        /// matched by ID in IsPreSelectedGallery.
        /// </summary>
        private readonly List<Gallery> _preSelectedGalleries = new List<Gallery>();
        #endregion

        /// <summary>
        /// Shared setup for the public constructors: default and resource texts, the static
        /// connectivity subscription and the three commands. Progress starts at 1 and IsBusy at
        /// true until ExecuteLoadItemsCommand resets both.
        /// </summary>
        private FileSharingViewModel() : base(null)
        {
            IsBusy = true;
            Progress = 1;
            UploadEnabled = false;
            Title = AppResources.ShareFileDialog;
            UploadText = AppResources.Upload;
            UploadProgress = AppResources.UploadProgress;
            StepProgress = AppResources.StepProgress;
            ProgressInfo = AppResources.ProgressInfo;
            GallerySelection = AppResources.GallerySelection;
            Summary = AppResources.Summary;
            Result = AppResources.EmptySummary;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;


            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand(),
                () => true);
            UploadCommand = new Command(async () => await ExecuteUploadCommand(),
                () => true);
            // Clearing is allowed only while neither chooser's dialog flag is set.
            ClearFileSharingsCommand = new Command(
                ExecuteClearFileSharings,
                TemporaryFileDeletionAllowed);
        }

        /// <summary>
        /// Reads both choosers without a null check, so SetPageContext must have run before this is
        /// called.
        /// </summary>
        private bool TemporaryFileDeletionAllowed()
        {
            return !ImageGalleries.DialogOpen && !VideoGalleries.DialogOpen;
        }

        /// <summary>
        /// this(null) binds to the params constructor with a null array, which runs the private
        /// defaults and returns at once. The lists are assigned afterwards, and a null preselection
        /// becomes an empty list.
        /// </summary>
        public FileSharingViewModel(List<FileSharing> fileSharings,
            List<Gallery> preSelectedGalleries) : this(null)
        {
            FileSharingItems = fileSharings;
            _preSelectedGalleries = preSelectedGalleries ?? new List<Gallery>();
        }

        /// <summary>
        /// Accepts exactly one argument that is a List&lt;FileSharing&gt;; any other count or type
        /// keeps the empty default list.
        /// </summary>
        public FileSharingViewModel(params object[] items)
            : this()
        {
            if (items == null || items.Length != 1)
            {
                return;
            }

            if (!(items[0] is List<FileSharing> fileSharings))
            {
                return;
            }

            FileSharingItems = fileSharings;
        }

        /// <summary>
        /// Upload progress callback. On the main thread it stores totalBytes/totalBytesExpected
        /// rounded to two decimals, so 1000 of 3000 bytes gives 33.33, rounded to 33, then 0.33.
        /// The bound property is set only when the value changes.
        /// </summary>
        private void UpdateProgress(long bytes, long totalBytes, long totalBytesExpected)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var newValue =
                    Math.Round((Convert.ToDouble(totalBytes) / Convert.ToDouble(totalBytesExpected)) * 100) /
                    100;
                if (ProgressFile != newValue)
                {
                    ProgressFile = newValue;
                }
            });
        }

        #region Methods

        /// <summary>
        /// Builds both choosers hidden, each with UpdateButtonText as the callback it runs when a
        /// selection page finishes. Also sets the ExceptionService that HandleException uses.
        /// </summary>
        public void SetPageContext(INavigation navigation, IExceptionService exceptionService)
        {
            ExceptionService = exceptionService;
            ImageGalleries = new GalleryChooserViewModel(navigation, UpdateButtonText)
            {
                IsVisible = false,
                ContentType = ContentType.Image
            };

            VideoGalleries = new GalleryChooserViewModel(navigation, UpdateButtonText)
            {
                IsVisible = false,
                ContentType = ContentType.Video
            };
        }

        /// <summary>
        /// The first failed delete ends the loop through the swallowed exception, so the files
        /// after it are not deleted. The page is left for good, so the static subscriptions of
        /// this view model and its choosers end here.
        /// </summary>
        private void ExecuteClearFileSharings()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            MessagingCenter.Unsubscribe<GallerySelectionPage>(ImageGalleries, GallerySelectionPage.SelectionFinishedMessage);
            MessagingCenter.Unsubscribe<GallerySelectionPage>(VideoGalleries, GallerySelectionPage.SelectionFinishedMessage);
            try
            {
                foreach (var item in FileSharingItems)
                {
                    System.IO.File.Delete(item.TemporaryPath);
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Upload is enabled only with full internet access; any other state disables it and shows
        /// a short alert.
        /// </summary>
        private void Connectivity_ConnectivityChanged(object sender,
            ConnectivityChangedEventArgs e)
        {
            UploadEnabled = e.NetworkAccess == NetworkAccess.Internet;
            if (!UploadEnabled)
            {
                DependencyService.Get<IMessageService>()
                    .ShortAlert(AppResources.ConnectionLost);
            }
        }

        /// <summary>
        /// Runs the upload off the UI thread: images first, then videos, with results collected in
        /// that order and shown by DisplayResult. Per-file failures are caught inside
        /// HandleUploads, so only errors outside a single file's upload reach the catch here. The
        /// finally block resets busy state and the overall bar.
        /// </summary>
        private async Task ExecuteUploadCommand()
        {
            IsBusy = true;
            Progress = 0;
            ProgressFile = 0;
            try
            {
                Analytics.TrackEvent("Uploading Elements", new Dictionary<string, string>
                {
                    {"Count", FileSharingItems.Count.ToString()}
                });
                await Task.Run(async () =>
                {
                    var uploadResults = new List<UploadResult>();
                    var settings = DependencyService.Get<ISettings>();
                    var imageService = DependencyService.Get<IImageService>();
                    var fileCount = FileSharingItems.Count(item =>
                        item.ContentType == ContentType.Image || item.ContentType == ContentType.Video);
                    // Each file advances the bar four times (before upload, after hashing, after
                    // metadata, when finished), so the step is 1/(4 × fileCount). With 2 files
                    // each step is 0.125 and all eight steps sum to 1. With no image or video
                    // files the step is infinite but is never added.
                    var progessChangePerItem = 100f / Convert.ToDouble(fileCount) / 100f / 4f;
                    Result = AppResources.UploadStarting;
                    // Images go to the selected image galleries. When the device resizes, the
                    // server is told not to, and the other way round. The image service reads
                    // metadata from the bytes before any resize.
                    uploadResults.AddRange(
                        await HandleUploads(
                            ImageGalleries.Galleries.Where(item => item.Selected)
                                .Select(item => item.ID)
                                .ToList(),
                            FileSharingItems.Where(item => item.ContentType == ContentType.Image)
                                .ToList(),
                            !settings.ResizeImagesOnDevice,
                            contentBytes => imageService.GetMetadata(contentBytes),
                            contentBytes => settings.ResizeImagesOnDevice
                                ? imageService.ResizeImage(contentBytes, PeldaRen.Utilities.Shared.Constants.Image.ImageSize, PeldaRen.Utilities.Shared.Constants.Image.ImageSize, PeldaRen.Utilities.Shared.Constants.Image.ImageQuality)
                                : contentBytes,
                            progessChangePerItem)
                    );
                    // Videos are never resized and carry empty Metadata.
                    uploadResults.AddRange(
                        await HandleUploads(
                            VideoGalleries.Galleries.Where(item => item.Selected)
                                .Select(item => item.ID)
                                .ToList(),
                            FileSharingItems.Where(item => item.ContentType == ContentType.Video)
                                .ToList(),
                            false,
                            contentBytes => new Metadata(),
                            contentBytes => contentBytes,
                            progessChangePerItem)
                    );

                    DisplayResult(uploadResults);
                });
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Uploading Exception", new Dictionary<string, string>
                {
                    {"Exception", ex.ToString()}
                });
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
                Progress = 0;
            }
        }

        /// <summary>
        /// Each result's ToString text, followed by a blank line, in upload order.
        /// </summary>
        private void DisplayResult(List<UploadResult> uploadResults)
        {
            var builder = new StringBuilder();
            foreach (var result in uploadResults)
            {
                builder.AppendLine(result.ToString());
                builder.AppendLine();
            }

            Result = builder.ToString();
        }

        /// <summary>
        /// Uploads files one by one, turning off the upload button meanwhile and restoring it from
        /// WebServiceBase.IsConnected afterwards, even if the loop throws. Each file yields one
        /// UploadResult holding either the returned ID or the caught exception, so a failing file
        /// does not stop the rest.
        /// </summary>
        private async Task<List<UploadResult>> HandleUploads(
            List<long> galleries,
            List<FileSharing> fileSharings,
            bool resizeOnServer,
            Func<byte[], Metadata> getMetadata,
            Func<byte[], byte[]> modifyContent,
            double progressChangePerItem)
        {
            try
            {
                UploadEnabled = false;
                var result = new List<UploadResult>();
                foreach (var file in fileSharings)
                {
                    // First of the four steps per file; it also shows which file is being
                    // uploaded.
                    AddUpProgressbar(progressChangePerItem,
                        string.Format(AppResources.UploadOfFileFormat,
                            Path.GetFileName(file.OriginalPath)));
                    var uploadResult = new UploadResult
                    {
                        File = file
                    };
                    try
                    {
                        uploadResult.FileID =
                            await HandleUpload(file, resizeOnServer, galleries, getMetadata,
                                modifyContent,
                                progressChangePerItem);
                    }
                    catch (Exception ex)
                    {
                        uploadResult.Exception = ex;
                    }
                    finally
                    {
                        // Last step, also taken on failure, though a file that fails while being
                        // read misses the two steps inside HandleUpload.
                        AddUpProgressbar(progressChangePerItem);
                        result.Add(uploadResult);
                    }
                }

                return result;
            }
            finally
            {
                UploadEnabled = WebServiceBase.IsConnected;
            }
        }

        /// <summary>
        /// Moves the overall bar and optionally replaces Result with a status text, both on the
        /// main thread because callers run inside Task.Run.
        /// </summary>
        private void AddUpProgressbar(double progressChangePerItem,
            string optionalText = null)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Progress += progressChangePerItem;

                    if (optionalText != null)
                    {
                        Result = optionalText;
                    }
                });
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Reads the whole temporary file into memory, then hashes it and takes metadata from the
        /// unmodified bytes before modifyContent may resize them. The server uniqueness check runs
        /// before anything is sent; a false answer throws FileNotUniqueException, which
        /// HandleUploads stores in that file's result. Returns the value the upload service gives
        /// back, stored as the result's FileID.
        /// </summary>
        private async Task<long> HandleUpload(FileSharing file, bool resizeOnServer,
            List<long> galleries, Func<byte[], Metadata> getMetadata, Func<byte[], byte[]> modifyContent,
            double progressChangePerItem)
        {
            byte[] contentBytes;
            using (var sr = new StreamReader(file.TemporaryPath))
            {
                using (var memoryStream = new MemoryStream())
                {
                    sr.BaseStream.CopyTo(memoryStream);
                    contentBytes = memoryStream.ToArray();
                }
            }

            var hash = HashUtility.GenerateHash(contentBytes);
            AddUpProgressbar(progressChangePerItem);
            var metadata = getMetadata(contentBytes);
            AddUpProgressbar(progressChangePerItem);
            contentBytes = modifyContent(contentBytes);

            var webService = new WebService();
            // metadata may be null here, in which case the check gets a null Taken value.
            if (!(await webService.GetUniqueState(hash, metadata?.Taken)))
            {
                throw new FileNotUniqueException();
            }

            // The hash sent is that of the original bytes even when resized content is uploaded;
            // transfer progress goes to UpdateProgress.
            return await DependencyService.Get<IUploadService>().Upload(
                new PeldaRen.Entities.Shared.Endpoint.Upload
                {
                    FileName = file.OriginalPath,
                    Metadata = metadata,
                    Sha512Hash = hash,
                    Public = true,
                    ContentTypeString = file.ContentTypeString,
                    Galleries = galleries,
                    Resize = resizeOnServer
                }, UpdateProgress, contentBytes
            );

        }

        private async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // Loads galleries only once; a repeat call returns early when either chooser
                // already holds entries, since a load fills both.
                if (ImageGalleries?.Galleries != null && ImageGalleries.Galleries.Count != 0
                    || VideoGalleries?.Galleries != null && VideoGalleries.Galleries.Count != 0)
                {
                    return;
                }

                // Fetches gallery types and galleries in the user's language, then fills each
                // chooser from the type named Images or Videos.
                var settings = DependencyService.Get<ISettings>();
                var galleryTypes = await DataService.GetGalleryTypes();
                var galleries = await DataService.GetGalleries(settings.Language);
                SetGallery("Images", ImageGalleries, galleryTypes,
                    galleries,
                    fileSharing => fileSharing.ContentType.IsImage());
                SetGallery("Videos", VideoGalleries, galleryTypes,
                    galleries,
                    fileSharing => fileSharing.ContentType.IsVideo());
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            finally
            {
                // Whatever happens, this clears the busy state and the initial full bar and syncs
                // upload availability with connectivity.
                UploadEnabled = WebServiceBase.IsConnected;
                Progress = 0;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds one selector for each gallery whose type ID belongs to a type named
        /// galleryTypeName; a gallery starts selected when it auto-propagates or was preselected.
        /// The chooser is shown only if some shared file passes filter; a null item list hides it.
        /// </summary>
        private void SetGallery(string galleryTypeName,
            GalleryChooserViewModel galleryChooserModel, List<GalleryType> galleryTypes,
            List<Gallery> galleries, Func<FileSharing, bool> filter)
        {
            foreach (var item in galleryTypes.Where(item => galleryTypeName.Equals(item.Name)))
            {
                foreach (var gallery in galleries)
                {
                    if (gallery.GalleryType != item.ID)
                    {
                        continue;
                    }

                    var model = new GallerySelectorModel
                    {
                        ID = gallery.ID,
                        Name = gallery.Name,
                        Selected = gallery.AutoPropagation || IsPreSelectedGallery(gallery)
                    };
                    galleryChooserModel.Galleries.Add(model);
                }
            }

            UpdateButtonText(galleryChooserModel);
            galleryChooserModel.IsVisible = FileSharingItems?.Any(fileItem => filter(fileItem)) ?? false;
        }

        private bool IsPreSelectedGallery(Gallery gallery)
            => _preSelectedGalleries.Any(g => g.ID == gallery.ID);

        /// <summary>
        /// Exactly one selection uses the singular text. Any other count, zero included, is
        /// formatted into the plural text, so 3 selections give the plural text with 3.
        /// </summary>
        private void UpdateButtonText(GalleryChooserViewModel model)
        {
            var selectionCount = model.Galleries.Count(item => item.Selected);
            model.SelectGalleryCommandText = selectionCount == 1
                ? AppResources.SelectGalleriesButtonTextOne
                : string.Format(AppResources.SelectGalleriesButtonText, selectionCount);
        }

        #endregion

    }
}
