// Stand-in for the device's fixed traits (make, model, Android version, screen) and the
// installed app's package as its AndroidManifest.xml declares it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.StandIn
{
    public static partial class Phone
    {
        public static string Manufacturer { get; set; } = "StandIn";

        public static string Model { get; set; } = "Phone";

        public static string AndroidRelease { get; set; } = "9";

        /// <summary>
        /// These device traits can be set by tests and changed while the app runs, unlike Android's
        /// Build values, which stay fixed on a device.
        /// </summary>
        public static int SdkLevel { get; set; } = 28;

        public static int ScreenWidthPixels { get; set; } = 1080;

        public static int ScreenHeightPixels { get; set; } = 1920;

        public static float ScreenDensity { get; set; } = 2.625f;

        /// <summary>Google Play services' state as a ConnectionResult code; 0 is Success.</summary>
        public static int PlayServicesStatus { get; set; }

        private static Android.App.Application _application;

        /// <summary>The app's Application object (Application.Context).</summary>
        public static Android.App.Application ApplicationContext
        {
            get
            {
                // A plain Application is made on first use, unlike Android, which creates the
                // application class the manifest names before any activity starts.
                lock (Gate) return _application ?? (_application = new Android.App.Application());
            }
        }

        private static AppPackage _package;

        /// <summary>The installed app, read from the AndroidManifest.xml next to its assemblies.</summary>
        public static AppPackage Package
        {
            get
            {
                lock (Gate) return _package ?? (_package = AppPackage.Read(FindManifest()));
            }
        }

        private static string FindManifest()
        {
            var folders = new List<string> { AppContext.BaseDirectory };
            folders.AddRange(AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
                .Select(assembly => Path.GetDirectoryName(assembly.Location)));
            foreach (var folder in folders.Distinct())
            {
                foreach (var candidate in new[] { "AndroidManifest.xml", Path.Combine("Properties", "AndroidManifest.xml") })
                {
                    var path = Path.Combine(folder, candidate);
                    if (File.Exists(path)) return path;
                }
            }
            throw new FileNotFoundException("No AndroidManifest.xml next to the app's assemblies.");
        }
    }

    /// <summary>The package, version and file-provider authorities the manifest declares.</summary>
    public sealed class AppPackage
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public string Name { get; private set; }

        public string VersionName { get; private set; }

        public int VersionCode { get; private set; }

        public List<string> Permissions { get; } = new List<string>();

        public List<string> ProviderAuthorities { get; } = new List<string>();

        public static AppPackage Read(string manifestPath)
        {
            var root = XDocument.Load(manifestPath).Root;
            var package = new AppPackage
            {
                Name = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(AndroidNs + "versionName"),
                VersionCode = int.TryParse((string)root.Attribute(AndroidNs + "versionCode"), out var code) ? code : 0,
            };
            package.Permissions.AddRange(root.Elements("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name")));
            foreach (var provider in root.Descendants("provider"))
            {
                var authorities = (string)provider.Attribute(AndroidNs + "authorities") ?? string.Empty;
                package.ProviderAuthorities.AddRange(authorities.Split(';').Where(a => a.Length > 0));
            }
            return package;
        }
    }
}
