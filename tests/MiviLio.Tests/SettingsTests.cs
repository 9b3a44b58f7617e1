/*
 * Covers the settings, about, browse and crash-logging parts of the app on the test device. The
 * settings test walks one session through language, image resizing, the app settings intent and
 * reset. It checks each step through the settings service, the local SQL cache, the notification
 * hub tags and the files in the app folder. Until waits on background work by spinning for up to
 * ten seconds and fails the test if the condition never holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using MiviLio.Models;
using MiviLio.Resx;
using MiviLio.Services;
using PeldaRen.Entities.Shared;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class SettingsTests
    {
        private static void Until(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)));

        [Fact]
        public void SettingsStoreLanguageAndResizeOpenAppSettingsAndResetAll()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            Assert.Contains("Family", TestDevice.Open("Galleries"));
            var sql = new SqlService();
            // Opening Galleries fills the local cache for English.
            Assert.NotEmpty(sql.GetGalleries("en").Result);

            var screen = TestDevice.Open("Settings");
            Assert.Contains("[picker Language: English (English, Deutsch, Español)]\nResize images on the device\n[switch Resize images on the device: off]", screen);
            Assert.DoesNotContain("no such table", screen);

            Assert.True(Screen.Pick("Deutsch"));
            var settings = DependencyService.Get<ISettings>();
            Assert.Equal("de", settings.Language);
            Assert.Equal("de", AppResources.Culture.TwoLetterISOLanguageName);
            // Switching the language clears the galleries' change date to MinValue and leaves no
            // German galleries cached, so the next visit loads them again.
            Until(() => sql.GetLocalChangeDates(ChangeTrackingType.Galleries) == DateTime.MinValue);
            Assert.Empty(sql.GetGalleries("de").Result);
            // The hub registration for this device's token ends up tagged with General and the new
            // language.
            Until(() => NotificationHub.Current(Phone.FirebaseToken)?.Tags.SequenceEqual(new[] { "General", "de" }) == true);

            Assert.True(Screen.Toggle("Resize images on the device"));
            Assert.True(settings.ResizeImagesOnDevice);

            Assert.True(Screen.Tap("Program settings"));
            // Program settings starts the system's application details screen for the app's
            // package.
            Assert.Equal("android.settings.APPLICATION_DETAILS_SETTINGS package:com.homepage.app.homefolder", Phone.StartedIntents.Last().Action + " " + Phone.StartedIntents.Last().Data);

            var database = Path.Combine(Phone.AppFolder, "databases", "Cache.db3");
            Assert.True(File.Exists(database));
            // Reset all asks first. CANCEL keeps the cache database and ACCEPT deletes it.
            Assert.True(Screen.Tap("Reset all"));
            Assert.Contains("! Reset all: ", Screen.Show());
            Assert.True(Screen.Answer("CANCEL"));
            Assert.True(File.Exists(database));
            Assert.True(Screen.Tap("Reset all"));
            Assert.True(Screen.Answer("ACCEPT"));
            Assert.False(File.Exists(database));
        }

        [Theory]
        [InlineData("es", "Español")]
        [InlineData("fr", "English")]
        public void LanguagePickerSelectsTheStoredLanguageElseEnglish(string stored, string selected)
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            DependencyService.Get<ISettings>().Language = stored;
            Assert.Contains($"[picker Language: {selected} (", TestDevice.Open("Settings"));
        }

        [Fact]
        public void AboutShowsNameAndVersionAndLeadsToLicenses()
        {
            TestDevice.Launch();
            var screen = TestDevice.Open("About");
            Assert.Contains("# About\nMiviLio\n1.0\n[Licenses]", screen);
            Assert.True(Screen.Tap("Licenses"));
            Assert.Contains("under the MIT License", TestDevice.WaitFor(s => s.Contains("# Licenses")));
        }

        [Fact]
        public void BrowseListsSampleItemsAndANewItemJoinsThem()
        {
            TestDevice.Launch();
            // Browse is not in the side menu, so the page is reached through the navigation
            // service on the main thread.
            Phone.Main.Invoke(() => { DependencyService.Get<INavigationService>().NavigateTo(MenuItemType.Browse); });
            // Waiting for the sixth sample item ensures that the whole sample list has loaded.
            Assert.Contains("# Browse\n[toolbar Add]\n- First item | This is an item description.", TestDevice.WaitFor(s => s.Contains("Sixth item")));

            Assert.True(Screen.Tap("Add"));
            Assert.True(Screen.Type("Text", "Seventh item"));
            Assert.True(Screen.Type("Description", "Added on the device."));
            Assert.True(Screen.Tap("Save"));
            Assert.Contains("- Seventh item | Added on the device.", TestDevice.WaitFor(s => s.Contains("Seventh item")));
        }

        [Fact]
        public void CrashesWriteFatalLogAndFirstChanceExceptionsShowTheErrorAlert()
        {
            TestDevice.Launch();
            var log = Path.Combine(Phone.AppFolder, "Fatal.log");

            // Even a caught exception shows the error alert, so alerts are raised for first-chance
            // exceptions.
            try { throw new InvalidOperationException("caught on purpose"); } catch (InvalidOperationException) { }
            Assert.Contains("! Error: System.InvalidOperationException: caught on purpose", Screen.Show());

            // Earlier runs' lost tasks may be collected later and rewrite the log, so a task is lost until the log keeps it.
            Until(() =>
            {
                // Each pass loses a fresh faulted task and forces collection and finalization. The
                // unobserved-task handler can then fire and write the log.
                LoseFaultedTask();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return Logged(log, "TaskSchedulerOnUnobservedTaskException", "InvalidOperationException: lost in a task");
            });

            // An exception posted to the main looper is not caught, so it reaches the
            // unhandled-exception handler, which logs it.
            Phone.Main.Post(() => throw new ApplicationException("escaped the main looper"));
            Until(() => Logged(log, "CurrentDomainOnUnhandledException", "ApplicationException: escaped the main looper"));
        }

        // Lost tasks of earlier launches may rewrite the log while it is read.
        private static bool Logged(string path, params string[] texts)
        {
            // A missing log counts as empty text, so the check fails until the file exists.
            var text = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            return texts.All(text.Contains);
        }

        private static void LoseFaultedTask()
        {
            // Waiting on the handle does not observe the task's exception. After collection the
            // task therefore counts as unobserved.
            var task = Task.Run(() => throw new InvalidOperationException("lost in a task"));
            ((IAsyncResult)task).AsyncWaitHandle.WaitOne();
        }
    }
}
