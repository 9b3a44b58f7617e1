// Stand-in for Android.Content.PM: PackageManager and PackageInfo read from the app's
// AndroidManifest.xml, the Permission answer and the activity attribute enums.
using System;
using Android.StandIn;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var package = Phone.Package;
            // Only the app's own package is known here, so any other name throws
            // NameNotFoundException, and the flags are ignored, unlike Android's PackageManager.
            if (packageName != package.Name)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = package.Name, VersionName = package.VersionName, VersionCode = package.VersionCode };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public enum Permission
    {
        Granted = 0,
        Denied = -1,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }
}
