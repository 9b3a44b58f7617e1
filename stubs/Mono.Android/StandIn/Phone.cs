// Stand-in for the Android device as a whole: its state that the other stand-ins read and the
// launcher and tests set (see README: stubs/).
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.StandIn
{
    /// <summary>
    /// The one device the app runs on. <see cref="Boot"/> gives it the app's private folder
    /// (Environment Personal points there) and the main looper; the rest is the device's state.
    /// </summary>
    public static partial class Phone
    {
        private static readonly object Gate = new object();

        /// <summary>The main looper; created by the first boot and kept for the process.</summary>
        public static MainLoop Main { get; private set; }

        /// <summary>The app's private folder (Context.FilesDir, Environment Personal).</summary>
        public static string AppFolder { get; private set; }

        /// <summary>The Google account signed in on the device; null when none.</summary>
        public static string Account { get; set; }

        /// <summary>The device locale, such as "en-US".</summary>
        public static string Locale { get; set; } = "en-US";

        /// <summary>Permissions the user denies when asked; all others are granted.</summary>
        public static HashSet<string> DeniedPermissions { get; } = new HashSet<string>();

        /// <summary>Toast texts in the order they were shown.</summary>
        public static List<string> Toasts { get; } = new List<string>();

        /// <summary>URLs opened in the device's browser, in order.</summary>
        public static List<string> OpenedUrls { get; } = new List<string>();

        /// <summary>
        /// What the device shows of what the app handed outside itself, in order: started intents,
        /// permission answers, notification hub registrations.
        /// </summary>
        public static List<string> Events { get; } = new List<string>();

        /// <summary>
        /// Sites that answer in the browser (the sign-in page, for one): each gets every opened
        /// URL and says whether it took it.
        /// </summary>
        public static List<Func<string, bool>> Sites { get; } = new List<Func<string, bool>>();

        /// <summary>Exceptions that escaped a message on the main looper.</summary>
        public static List<Exception> Crashes { get; } = new List<Exception>();

        private static bool _online = true;

        /// <summary>Raised when <see cref="Online"/> changes.</summary>
        public static event EventHandler NetworkChanged;

        /// <summary>Whether the device has Internet access.</summary>
        public static bool Online
        {
            get => _online;
            set
            {
                if (_online == value) return;
                _online = value;
                NetworkChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts the device with the app's folder. A later boot with the same folder is a restart:
        /// what the app stored there stays.
        /// </summary>
        public static void Boot(string appFolder)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(appFolder);
                AppFolder = Path.GetFullPath(appFolder);
                Environment.SetEnvironmentVariable("HOME", AppFolder);
                // .NET reads Environment Personal (MyDocuments) from XDG_DOCUMENTS_DIR on Linux.
                Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", AppFolder);
                Toasts.Clear();
                OpenedUrls.Clear();
                Events.Clear();
                Crashes.Clear();
                DeniedPermissions.Clear();
                _online = true;
                if (Main == null)
                {
                    Main = new MainLoop();
                }
            }
            Booted?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>Raised after each boot, so stand-ins can drop what the last run kept in memory.</summary>
        public static event EventHandler Booted;

        public static void ShowToast(string text)
        {
            lock (Toasts) Toasts.Add(text);
            Console.Out.WriteLine("[toast] " + text);
        }

        /// <summary>Opens the URL in the browser: recorded, then handed to the first site that takes it.</summary>
        public static void OpenUrl(string url)
        {
            lock (OpenedUrls) OpenedUrls.Add(url);
            foreach (var site in Sites.ToArray())
            {
                if (site(url)) return;
            }
        }

        /// <summary>Adds a line to <see cref="Events"/>.</summary>
        public static void Record(string line)
        {
            lock (Events) Events.Add(line);
        }

        public static void ReportCrash(Exception exception)
        {
            lock (Crashes) Crashes.Add(exception);
            Console.Error.WriteLine("[crash] " + exception);
            // As on the device, the runtime raises AppDomain.UnhandledException for it (.NET 10 API,
            // reached by name from this netstandard build); the loop then goes on.
            typeof(object).Assembly.GetType("System.Runtime.ExceptionServices.ExceptionHandling")
                ?.GetMethod("RaiseAppDomainUnhandledExceptionEvent")?.Invoke(null, new object[] { exception });
        }
    }
}
