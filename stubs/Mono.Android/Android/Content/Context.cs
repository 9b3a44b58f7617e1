// Stand-in for Android.Content.Context: the app's access to the device (folders, package info,
// content resolver, system services, starting activities, permissions).
using Android.App;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        private ContentResolver _contentResolver;

        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => Phone.Package.Name;

        public virtual PackageManager PackageManager => new PackageManager();

        public virtual ContentResolver ContentResolver => _contentResolver ?? (_contentResolver = new ContentResolver());

        /// <summary>The app's private files folder (Environment Personal).</summary>
        public virtual Java.IO.File FilesDir => Folder(Phone.AppFolder);

        public virtual Java.IO.File CacheDir => Folder(System.IO.Path.Combine(Phone.AppFolder, "cache"));

        private static Java.IO.File Folder(string path)
        {
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Only the notification service is answered, and every other name gives null here, whereas
        /// Android returns its system managers for many names.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
            => name == NotificationService ? new NotificationManager() : null;

        public virtual void StartActivity(Intent intent) => Phone.StartActivity(this, intent, -1);

        public virtual ComponentName StartService(Intent service) => Phone.StartService(this, service);

        public virtual Permission CheckSelfPermission(string permission) => Phone.CheckPermission(permission);
    }
}
