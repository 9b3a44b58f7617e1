/*
 * Drives the app through Screen's text commands and the TestDevice helpers, then checks the screen
 * text. One test checks that the activity list is in order and that a refresh picks up a new
 * guestbook entry once the cached change dates expire. Others launch with pushed ids and expect
 * only those rows, with ids that match no stored item dropped. Going offline should either show an
 * error alert or change the empty-list text. The last test checks push registration tags and that
 * push messages appear as toasts.
 */
using System;
using System.Linq;
using System.Threading;
using Android.StandIn;
using MiviLio.Backend;
using MiviLio.Services;
using PeldaRen.Entities.Shared.Endpoint;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class ActivitiesTests
    {
        /// <summary>
        /// Finds each text's first ordinal position and passes only if every text is present and
        /// the positions never decrease, so positions 10, 40, 25 fail; the screen is the failure
        /// message.
        /// </summary>
        private static void Order(string screen, params string[] texts)
        {
            var at = texts.Select(text => screen.IndexOf(text, StringComparison.Ordinal)).ToList();
            Assert.True(!at.Contains(-1) && at.SequenceEqual(at.OrderBy(i => i)), screen);
        }

        [Fact]
        public void ActivitiesListTheLastTwoWeeksNewestFirstAndRefreshShowsANewGuestbookEntry()
        {
            var screen = TestDevice.SignIn(TestDevice.Guest, TestDevice.GuestPassword);
            // The ids of the Endpoint thumbnails follow this prefix, closed by "]".
            var thumbnail = "[image " + TestDevice.Site + "api/Endpoint/Thumbnail/";
            Assert.Contains("# Activities", screen);
            Order(screen, thumbnail + "1]", "- Garden party | Everyone came to grandma's garden. | " + thumbnail + "2]",
                thumbnail + "5]", "- Oma Ilse | Such lovely pictures, thank you!", "- Family dinner", "- New photos online");
            Assert.DoesNotContain("Uncle Ben", screen);
            // The header count must equal the number of "- " rows, and it must sit right after the
            // toolbar line.
            var rows = screen.Split('\n').Count(line => line.StartsWith("- "));
            Assert.Contains($"[toolbar Refresh]\n{rows} notifications\n", screen);

            Assert.True(Screen.Tap("Refresh"));
            // A refresh right away keeps the count, because the server's change dates are still
            // cached.
            Assert.Contains($"{rows} notifications", Screen.Show());

            var token = DependencyService.Get<IAuthenticationService>().GetToken();
            // The entry goes straight into the store under the session that belongs to the app's
            // token, so the app only sees it by fetching.
            TestDevice.Store.InsertGuestbookEntry(new GuestbookEntry { Name = "Aunt Vera", Message = "What a party!" }, TestDevice.Store.FindSession(token));
            // The app keeps the server's change dates for 60 seconds; a refresh after that fetches.
            var end = DateTime.UtcNow.AddSeconds(75);
            // Tapping Refresh every 2 s for up to 75 s outlasts the 60 s cache by at least one
            // tap.
            while (!(screen = Screen.Show()).Contains("Aunt Vera") && DateTime.UtcNow < end)
            {
                Thread.Sleep(2000);
                Assert.True(Screen.Tap("Refresh"));
            }
            // The new entry is the first row, and the count has grown by one.
            Assert.Contains($"{rows + 1} notifications\n- Aunt Vera | What a party!", screen);
        }

        [Fact]
        public void PushLaunchListsThoseNotificationsAndOfflineTellsTheConnectionIsLost()
        {
            var folder = TestDevice.NewFolder();
            // Signing in first, with the same data folder, leaves a session for the next launch to
            // use.
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword, "--data", folder);
            // The extra "n=4,6" carries two ids, and the list shows only those two notifications.
            var screen = TestDevice.Launch("--data", folder, "--extra", "n=4,6");
            Assert.Contains("# Notifications\n[toolbar Refresh]\n2 notifications\n- Oma Ilse | ", screen);
            Assert.Equal(2, screen.Split('\n').Count(line => line.StartsWith("- ")));
            Assert.Contains("- New photos online | ", screen);

            Screen.Offline();
            // The tap still succeeds offline; the failure shows as an alert instead.
            Assert.True(Screen.Tap("Refresh"));
            Assert.Contains("! Error: The connection is lost. [OK]", Screen.Show());
        }

        [Theory]
        [InlineData("2", "1 notification\n- Garden party | ")]
        [InlineData("2,{gone}", "1 notification\n- Garden party | ")]
        [InlineData("{gone}", "Nothing to show.")]
        public void PushedContentsWithoutALocalObjectAreDropped(string ids, string shown)
        {
            var store = TestDevice.Store;
            long gone;
            lock (store)
            {
                // One more than the largest ID gives an ID no other activity has; the Ref of -1
                // and an age of 20 days go with it.
                gone = store.Activities.Max(a => a.ID) + 1;
                store.Activities.Add(new ActivityData { ID = gone, Type = NotificationTypes.Guestbook, Ref = -1, Timestamp = DateTime.Now.AddDays(-20) });
            }
            var folder = TestDevice.NewFolder();
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword, "--data", folder);
            var screen = TestDevice.Launch("--data", folder, "--extra", "n=" + ids.Replace("{gone}", gone.ToString()));
            Assert.Contains("# Notifications\n[toolbar Refresh]\n" + shown, screen);
            // The expected row count is the number of newlines in the shown text: "1
            // notification\n- Garden party | " gives 1, and "Nothing to show." gives 0.
            Assert.Equal(shown.Count(c => c == '\n'), screen.Split('\n').Count(line => line.StartsWith("- ")));

            // An empty list tells when the connection is lost; the connectivity event keeps no view.
            Screen.Offline();
            // The wait ends at the first screen that lacks "Nothing to show." with its period, so
            // "Nothing to show while offline." passes; non-empty lists must stay unchanged.
            Assert.Contains(shown.Replace("Nothing to show.", "Nothing to show while offline."), TestDevice.WaitFor(s => !s.Contains("Nothing to show.")));
            Assert.DoesNotContain(TestDevice.ConnectivityListeners(), listener => listener is MiviLio.Views.EmptyView);
        }

        [Fact]
        public void StartRegistersForPushAndMessagesShowAsToasts()
        {
            TestDevice.Launch();
            var token = Phone.FirebaseToken;
            // Polls the hub's registrations for up to 10 s, under their lock, for one with the
            // device token and exactly these tags in this order.
            bool Registered(params string[] tags) =>
                SpinWait.SpinUntil(() => { lock (NotificationHub.Registrations) return NotificationHub.Registrations.Any(r => r.PnsHandle == token && r.Tags.SequenceEqual(tags)); }, 10000);
            Assert.True(Registered("General", "en"));
            Assert.True(Registered("General")); // the new install's token refresh

            Screen.Push("body=Dinner is ready");
            Screen.Push("first=Photos are up", "second=Ignored");
            // Only the later push is waited for; the earlier one's toast is then checked directly,
            // and the second key's value must not show.
            Assert.True(SpinWait.SpinUntil(() => Phone.Toasts.Contains("Photos are up"), 10000));
            Assert.Contains("Dinner is ready", Phone.Toasts);
            Assert.DoesNotContain("Ignored", Phone.Toasts);
        }
    }
}
