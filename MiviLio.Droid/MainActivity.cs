/*
 * Hosts the Xamarin.Forms application on Android and receives shared content and picker results.
 * On creation it starts crash reporting, installs global exception handlers, prepares plugins,
 * checks Google Play Services and the notification channel. It then builds App from the launching
 * intent's extras and from any shared images or videos, each copied to a temporary file.
 * Activities launched with PickImageId or OpenGalleryID report back through OnActivityResult,
 * which completes PickFileTaskCompletionSource, so that source must be set before launching them.
 * Unhandled exceptions are written to Fatal.log, which the debug-only DisplayCrashReport can show.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Webkit;
using FFImageLoading.Forms.Platform;
using MiviLio.Services;
using PeldaRen.Entities.Shared;
using PeldaRen.Utilities.Shared;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Xamarin.Auth.Presenters.XamarinAndroid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MiviLio.Droid
{
    [Activity(
        Label = "MiviLio",
        Icon = "@mipmap/icon",
        Theme = "@style/MainTheme",
        MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "image/jpeg", Label = "MiviLio")]
    [IntentFilter(new[] { Intent.ActionSendMultiple }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "image/jpeg", Label = "MiviLio")]
    [IntentFilter(new[] { Intent.ActionSend }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "video/*", Label = "MiviLio")]
    [IntentFilter(new[] { Intent.ActionSendMultiple }, Categories = new[] { Intent.CategoryDefault }, DataMimeType = "video/*", Label = "MiviLio")]
    public class MainActivity : FormsAppCompatActivity
    {
        // These are the request codes OnActivityResult uses to tell a single image pick from a
        // gallery selection. Whoever starts those activities must pass these values.
        public static readonly int PickImageId = 1000;
        public static readonly int OpenGalleryID = 1001;

        public const string TAG = "MainActivity";

        // Set by the constructor, so it refers to the most recently constructed activity. This
        // lets other code reach the live activity and its PickFileTaskCompletionSource.
        public static MainActivity Instance { get; private set; }

        public MainActivity()
        {
            Instance = this;
        }

        // Returns true only when Play Services report success. A resolvable problem is only
        // logged, and an unsupported device also closes the activity. OnCreate calls this for its
        // side effects alone.
        public bool IsPlayServicesAvailable()
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Log.Debug(TAG, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    Log.Debug(TAG, "This device is not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                Log.Debug(TAG, "Google Play Services is available.");
                return true;
            }
        }

        // Notifications on API 26 and later must belong to a channel. Creating a channel again
        // with the same id only updates its name and description, so calling this on every
        // OnCreate keeps a single channel.
        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var name = "MainChannel";
            var description = string.Empty;
            var channel = new NotificationChannel("MainChannel", name, NotificationImportance.Default)
            {
                Description = description
            };
            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // App Center starts first so that crashes during the rest of start-up are reported.
            AppCenter.Start("YOUR_APPCENTER_SECRET",
                typeof(Analytics), typeof(Crashes));

            // Removed first, so an activity created again in the same process adds them only once.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Registers this activity with the current-activity plugin, which other plugins such
            // as the permissions one use to find it.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            // The setups are only wrapped as named actions here. They run when App invokes them,
            // not during this method.
            var initializations = new List<(Action action, string name)>
            {
                (() => AuthenticationConfiguration.Init(this, savedInstanceState), "AuthenticationConfiguration"),
                (() =>
                {
                    CachedImageRenderer.Init(true);
                    FFImageLoading.Forms.CachedImage.FixedOnMeasureBehavior = true;
                }, "FFImageLoading")
            };

            base.OnCreate(savedInstanceState);

            IsPlayServicesAvailable();
            CreateNotificationChannel();

            // Forms.Init must come before LoadApplication and the creation of App. Pushes and
            // shares are both read from the intent that started the activity.
            Forms.Init(this, savedInstanceState);

            LoadApplication(new App(GetPushesInformation(), GetFileSharings(), initializations));
        }

        // Copies every extra of the launching intent into a dictionary of strings, so App receives
        // any push data the intent carries. Extras that are not strings come out as null values,
        // and an intent without extras gives an empty dictionary.
        private IDictionary<string, string> GetPushesInformation()
        {
            IDictionary<string, string> messageData = new Dictionary<string, string>();

            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    if (key != null)
                    {
                        messageData.Add(key, Intent.Extras.GetString(key));
                    }
                }
            }

            return messageData;
        }

        // Permission results go first to the permissions plugin, which completes its pending
        // requests, and then to the base activity.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Only a launch by ACTION_SEND or ACTION_SEND_MULTIPLE with an EXTRA_STREAM produces
        // files. Any other launch, including the normal launcher, returns an empty list. For a
        // multiple share, the ?. chain turns a missing array into an empty list.
        private List<FileSharing> GetFileSharings()
        {
            if (Intent.Action == Intent.ActionSend && Intent.Extras.ContainsKey(Intent.ExtraStream))
            {
                var fileSharings = new List<FileSharing>();
                fileSharings.Add(GetFileSharing(Intent.Extras.GetParcelable(Intent.ExtraStream)));

                return fileSharings;
            }

            if (Intent.Action == Intent.ActionSendMultiple && Intent.Extras.ContainsKey(Intent.ExtraStream))
            {
                return Intent.Extras.GetParcelableArrayList(Intent.ExtraStream)
                    ?.Cast<IParcelable>()
                    ?.ToList()
                    ?.ConvertAll(item => GetFileSharing(item))
                    ?? new List<FileSharing>();
            }

            return new List<FileSharing>();
        }

        // Builds one shared-file entry from a content URI and copies its content at once. When no
        // MediaStore path is found, a name such as Dynamic.jpg is made from the MIME type, so
        // ContentType can still be derived from an extension. For image/jpeg, the map gives jpg.
        private FileSharing GetFileSharing(IParcelable parcelable)
        {
            var androidUri = (Android.Net.Uri)parcelable;
            var originalPath = GetPathByUri(androidUri);
            var contentTypeString = ContentResolver.GetType(androidUri);
            var extension = MimeTypeMap.Singleton.GetExtensionFromMimeType(contentTypeString);

            if (string.IsNullOrEmpty(originalPath))
            {
                originalPath = $"Dynamic.{extension}";
            }

            return new FileSharing
            {
                OriginalPath = originalPath,
                TemporaryPath = WriteTemporary(androidUri),
                ContentType = ContentTypeUtility.GetContentTypeByExtension(originalPath),
                ContentTypeString = contentTypeString
            };
        }

        // Both lookups run for every URI, first against the image table and then against the video
        // table. The image result wins, and the video result is used only when the image one is
        // null.
        private string GetPathByUri(Android.Net.Uri uri)
        {
            var picturePath = GetGenericPathByUri(uri, MediaStore.MediaColumns.Data, BaseColumns.Id, MediaStore.Images.Media.ExternalContentUri);
            var videoPath = GetGenericPathByUri(uri, MediaStore.MediaColumns.Data, BaseColumns.Id, MediaStore.Video.Media.ExternalContentUri);

            return picturePath ?? videoPath;
        }

        // First asks the provider for the data column. If that is empty, the URI path is read as
        // "type:id" and the id is looked up in the MediaStore table. For example,
        // "/document/image:42" gives id "42". A provider without the column or a row, and a path
        // without an id, give no path.
        private string GetGenericPathByUri(Android.Net.Uri uri, string columnData, string columnID, Android.Net.Uri externalContentUri)
        {
            var projection = new[] { columnData };
            var cursor = ContentResolver.Query(uri, projection, null, null, null);
            var columnIndex = cursor.GetColumnIndex(columnData);

            var result = columnIndex >= 0 && cursor.MoveToFirst() ? cursor.GetString(columnIndex) : null;
            cursor.Close();
            if (string.IsNullOrWhiteSpace(result) && uri.Path.Contains(":"))
            {
                var selection = columnID + @"=?";
                // Only the text after the first colon is used as the id; a path with more colons
                // passes just its second segment.
                var uriPath = uri.Path.Split(':');
                cursor = ContentResolver.Query(externalContentUri, projection, selection, new[] { uriPath[1] }, null);
                if (cursor.MoveToFirst())
                {
                    result = cursor.GetString(cursor.GetColumnIndex(columnData));
                }
                cursor.Close();
            }

            return result;
        }

        // Copies the content behind the URI into a new file in the temporary folder with a random
        // name and a .bin extension, then returns that file's path. Later code can read the copy
        // without going through the content provider. Nothing here deletes the file.
        private string WriteTemporary(Android.Net.Uri uri)
        {
            var fileService = DependencyService.Get<IFileService>();
            var temporaryFile = Path.Combine(fileService.GetTemporaryPath(), Guid.NewGuid().ToString() + ".bin");

            using (var inputStream = ContentResolver.OpenInputStream(uri))
            using (var fileStream = File.Create(temporaryFile))
            {
                inputStream.CopyTo(fileStream);
            }

            return temporaryFile;
        }

        // Reads a stream to its end in 16 KB chunks and returns all the bytes; a stream already at
        // its end gives an empty array. The stream is neither rewound nor disposed.
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        // Wraps the exception with the event name as its message, so the log shows which handler
        // caught it.
        private static void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs unobservedTaskExceptionEventArgs)
        {
            var exception = new Exception("TaskSchedulerOnUnobservedTaskException", unobservedTaskExceptionEventArgs.Exception);
            LogUnhandledException(exception);
        }

        // ExceptionObject is not always an Exception. When it is not, the as cast leaves the inner
        // exception null and only the wrapper message is logged.
        private static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var exception = new Exception("CurrentDomainOnUnhandledException", unhandledExceptionEventArgs.ExceptionObject as Exception);
            LogUnhandledException(exception);
        }

        // Overwrites Fatal.log with the latest crash only, then writes the same text to logcat. If
        // the file write fails, the logcat line is skipped too. The catch keeps a failure here
        // from throwing out of a crash handler.
        internal static void LogUnhandledException(Exception exception)
        {
            try
            {
                // Log exception to file.
                const string errorFileName = "Fatal.log";
                var libraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                var errorFilePath = Path.Combine(libraryPath, errorFileName);
                var errorMessage = $"Time: {DateTime.Now}\r\nError: Unhandled Exception\r\n{exception.ToString()}";
                File.WriteAllText(errorFilePath, errorMessage);
                Log.Error("Crash Report", errorMessage);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        // Must hold a fresh source before the picker or gallery activity starts. Each result calls
        // SetResult, which throws if the same source is completed twice.
        public TaskCompletionSource<List<FileSharing>> PickFileTaskCompletionSource { set; get; }

        // Results with any other request code are handled by the base class alone.
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            if (requestCode == PickImageId)
            {
                HandleImageSelection(resultCode, intent);
            }
            else if (requestCode == OpenGalleryID)
            {
                HandleOpenGallery(resultCode, intent);
            }
        }

        // A multiple selection arrives in ClipData, while a single pick arrives only in Data.
        // Cancellation or a missing intent completes with null, as in HandleImageSelection.
        private void HandleOpenGallery(Result resultCode, Intent data)
        {
            if (resultCode != Result.Ok || data == null)
            {
                PickFileTaskCompletionSource.SetResult(null);
                return;
            }

            var fileSharings = new List<FileSharing>();
            var uris = data.ClipData;
            if (uris != null)
            {
                for (var i = 0; i < uris.ItemCount; i++)
                {
                    var item = uris.GetItemAt(i);
                    var uri = item.Uri;

                    fileSharings.Add(GetFileShareByUri(uri));
                }
            }
            else
            {
                var uri = data.Data;
                fileSharings.Add(GetFileShareByUri(uri));
            }

            PickFileTaskCompletionSource.SetResult(fileSharings);
        }

        // Unlike GetFileSharing, this has no fallback name. A URI without a MediaStore path leaves
        // OriginalPath null and passes null to ContentTypeUtility.
        private FileSharing GetFileShareByUri(Android.Net.Uri uri)
        {
            var contentTypeString = ContentResolver.GetType(uri);
            var temporaryFile = WriteTemporary(uri);
            var path = GetPathByUri(uri);

            return new FileSharing
            {
                ContentTypeString = contentTypeString,
                ContentType = ContentTypeUtility.GetContentTypeByExtension(path),
                OriginalPath = path,
                TemporaryPath = temporaryFile
            };
        }

        // A single pick reads only intent.Data. A cancelled pick completes the waiting task with
        // null rather than an empty list.
        private void HandleImageSelection(Result resultCode, Intent intent)
        {
            if (resultCode == Result.Ok && intent != null)
            {
                var contentUri = intent.Data;
                var fileSharings = new List<FileSharing>
                {
                    GetFileShareByUri(contentUri)
                };

                PickFileTaskCompletionSource.SetResult(fileSharings);
            }
            else
            {
                PickFileTaskCompletionSource.SetResult(null);
            }
        }

        // Conditional DEBUG removes every call to this method from release builds. The method
        // shows the last Fatal.log in a dialog, where Clear deletes the file and Close only
        // dismisses it.
        [Conditional("DEBUG")]
        private void DisplayCrashReport()
        {
            const string errorFileName = "Fatal.log";

            var libraryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var errorFilePath = Path.Combine(libraryPath, errorFileName);

            if (!File.Exists(errorFilePath))
            {
                return;
            }

            var errorText = File.ReadAllText(errorFilePath);

            new AlertDialog.Builder(this)
                .SetPositiveButton("Clear", (sender, args) =>
                {
                    File.Delete(errorFilePath);
                })
                .SetNegativeButton("Close", (sender, args) =>
                {

                })
                .SetMessage(errorText)
                .SetTitle("Crash Report")
                .Show();
        }
    }
}
