/*
 * Reads the installed package's version name and version code from the Android package manager for
 * shared code that resolves IAppVersion through the Xamarin.Forms dependency service. Both methods
 * fetch the same package info with no flags.
 */
using Android.App;
using Android.Content.PM;
using MiviLio.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Droid.AppVersion))]

namespace MiviLio.Droid
{
    public class AppVersion : IAppVersion
    {
        public string GetVersion()
        {
            var context = Application.Context;
            var manager = context.PackageManager;
            var info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }

        public int GetBuild()
        {
            var context = Application.Context;
            var manager = context.PackageManager;
            var info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode;
        }
    }
}
