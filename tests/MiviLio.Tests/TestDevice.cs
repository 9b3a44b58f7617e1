using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.StandIn;
using Microsoft.AspNetCore.Builder;
using MiviLio.Backend;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiviLio.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, with the app's settings pointed at it before
    /// its constants are read, and the device that the launcher boots in-process.
    /// </summary>
    public static class TestDevice
    {
        public const string Admin = "anna.berg@family.example";
        public const string AdminPassword = "Sunflower-42";
        public const string Guest = "tom.gast@family.example";
        public const string GuestPassword = "Guest-2024";

        private static readonly Lazy<WebApplication> Server = new Lazy<WebApplication>(() =>
            MiviLio.Backend.Server.StartAsync(Port).GetAwaiter().GetResult().app);

        private static int Port;

        public static string Site => "http://127.0.0.1:" + Port + "/";

        [ModuleInitializer]
        internal static void PointAtServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("MIVILIO_SITE", Site);
            Environment.SetEnvironmentVariable("NOMINATIM_SERVER", Site);
        }

        /// <summary>The server's data, started on first use.</summary>
        public static Store Store => MiviLio.Backend.Server.StoreOf(Server.Value);

        /// <summary>A fresh app folder.</summary>
        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "mivilio-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>Launches MainActivity through the launcher with its options; returns the screen.</summary>
        public static string Launch(params string[] options)
        {
            _ = Store;
            if (!options.Contains("--data")) options = new[] { "--data", NewFolder() }.Concat(options).ToArray();
            Assert.Equal(0, MiviLio.Launcher.Program.Start(options));
            return Screen.Show();
        }

        /// <summary>Launches signed out with the account on the device and signs in through the sign-in page.</summary>
        public static string SignIn(string account, string password, params string[] options)
        {
            Launch(new[] { "--account", account }.Concat(options).ToArray());
            Assert.True(Screen.Type("Application password", password));
            Assert.True(Screen.Tap("Sign in with Google"));
            return WaitFor(screen => !screen.Contains("Sign in with Google"));
        }

        /// <summary>Waits until the screen satisfies the condition; returns the last screen read.</summary>
        public static string WaitFor(Func<string, bool> condition, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            string screen;
            do
            {
                Screen.Wait();
                screen = Screen.Show();
                if (condition(screen)) return screen;
            }
            while (DateTime.UtcNow < end);
            return screen;
        }

        /// <summary>Opens the menu; returns the screen. The menu closes 100 ms after a new detail page shows, so it is opened again until it stays.</summary>
        public static string Menu() => WaitFor(screen => screen.Contains("# Menu") || !Screen.Menu());

        /// <summary>What the device's static connectivity event holds: the targets of its handlers.</summary>
        public static object[] ConnectivityListeners() =>
            ((Delegate)typeof(Xamarin.Essentials.Connectivity).GetField(nameof(Xamarin.Essentials.Connectivity.ConnectivityChanged), BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                ?.GetInvocationList().Select(handler => handler.Target).ToArray() ?? new object[0];

        /// <summary>The page shown in the detail of the app's main page.</summary>
        public static Page Shown() => Phone.Main.Invoke(() => ((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage);

        /// <summary>Opens a menu entry.</summary>
        public static string Open(string menuEntry)
        {
            // Right after a sign-in the menu may still be rebuilding: try again until it holds the entry.
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!(Screen.Menu() && Screen.Tap(menuEntry)))
            {
                Assert.True(DateTime.UtcNow < end, "no menu entry " + menuEntry);
                Screen.Wait();
            }
            return WaitFor(screen => screen.Contains("# " + menuEntry) || !screen.Contains("# Menu"));
        }
    }
}
