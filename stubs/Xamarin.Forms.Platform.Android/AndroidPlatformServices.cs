// Stand-in for the Android platform's IPlatformServices: Forms' main thread, timers, sizes,
// hashes, downloads, storage and browser are the device's.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Client = new HttpClient();

        public bool IsInvokeRequired => !Phone.Main.IsMainThread;

        /// <summary>
        /// Always Light in this stub; the Android platform reads the device's night-mode setting
        /// and can give Dark.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Phone.Main.Post(action);

        public Ticker CreateTicker() => new MainLoopTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => Hex(SHA1.Create(), input);

        public string GetMD5Hash(string input) => Hex(MD5.Create(), input);

        private static string Hex(HashAlgorithm algorithm, string input)
        {
            using (algorithm)
            {
                return string.Concat(algorithm.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        // Android's text sizes in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : 16;
            }
        }

        // No named system colours on this device.
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppFolderStorage(Phone.AppFolder);

        public void OpenUriAction(Uri uri) => Phone.OpenUrl(uri.AbsoluteUri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Action tick = null;
            tick = () =>
            {
                if (callback()) Phone.Main.PostDelayed(tick, interval);
            };
            Phone.Main.PostDelayed(tick, interval);
        }

        public void QuitApplication() => (Forms.Context as global::Android.App.Activity)?.Finish();

        // A view without a native renderer here measures from its text and font, or its requests.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Unlike the Android platform, which measures the element's native view, this stub
            // only estimates the size: a "Hello" label at font size 14 comes out 5 × 14 × 0.55 =
            // 38.5 wide and 14 × 1.2 = 16.8 high, and a width constraint of 20 wraps it to
            // Ceiling(38.5 / 20) = 2 lines, giving 20 by 33.6.
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as InputView)?.Text;
            var fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            double width = view.WidthRequest >= 0 ? view.WidthRequest : (text ?? string.Empty).Length * fontSize * 0.55;
            double height = view.HeightRequest >= 0 ? view.HeightRequest : (text == null ? 0 : fontSize * 1.2);
            if (!double.IsInfinity(widthConstraint) && width > widthConstraint && widthConstraint > 0)
            {
                height *= Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, height));
        }
    }
}
