/*
 * Drives the app's Timeline and Messages pages through the test device and checks each rendered
 * row against the server store's data, sorted newest first. It also checks the links that lead out
 * of those pages. The Add New, floating and Edit buttons must each open the site's sign-on page
 * with a fresh ticket. Thumbnails must open their image or video page. A guest must see no editing
 * controls. Every check reads the text screen from Screen.Show or TestDevice.WaitFor and picks out
 * lines by their leading marker.
 */
using System;
using System.Linq;
using Android.StandIn;
using MiviLio.Backend;
using MiviLio.ViewCells;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class TimelineTests
    {
        /// <summary>
        /// Keeps only the lines that begin with the given marker and drops their trailing
        /// whitespace, so expected strings need no padding.
        /// </summary>
        internal static string[] Lines(string screen, string start) => screen.Split('\n').Where(line => line.StartsWith(start)).Select(line => line.TrimEnd()).ToArray();

        private static string[] Rows(string screen) => Lines(screen, "- ");

        // Closes the error alerts that sockets closed in this process (the in-process server's, idle
        // pooled connections') raise through the app's first-chance handler at any moment.
        internal static void DismissSocketErrors()
        {
            // The alert checked is the last "! " line. The empty loop keeps answering OK while
            // that alert is a socket error, and stops at the first other alert, when no alert is
            // left, or when Answer fails.
            while (Lines(Screen.Show(), "! ").LastOrDefault() is string top
                && (top.Contains("ConnectionResetException") || top.Contains("read data from the transport connection")) && Screen.Answer("OK"))
            {
            }
        }

        // Taps, then checks that the browser got the sign-on page with a ticket the server just issued.
        private static string TapOpensLoginByTicket(string text, string returnUrl)
        {
            Assert.True(Screen.Tap(text));
            // Add New and the floating button carry return path 0; the Edit tap is expected to
            // carry entry 2.
            var prefix = "url: " + TestDevice.Site + "Restricted/LoginByTicket?ReturnUrl=" + returnUrl + "&singleSignOnTicket=";
            // Single fails the test if the screen shows no url line or more than one.
            var url = TestDevice.WaitFor(screen => screen.Contains("url: ")).Split('\n').Single(line => line.StartsWith("url: ")).Trim();
            Assert.StartsWith(prefix, url);
            var ticket = url.Substring(prefix.Length);
            // The ticket has to be one the in-process server has stored, not just any string.
            Assert.True(TestDevice.Store.Tickets.ContainsKey(ticket));
            return ticket;
        }

        [Fact]
        public void TimelineListsEntriesNewestFirstOpensTheirFilesAndTheWebsite()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            TestDevice.Open("Timeline");
            // Waiting until the row count equals the store's count keeps a half-loaded list out of
            // the comparison.
            var rows = Rows(TestDevice.WaitFor(screen => Rows(screen).Length == TestDevice.Store.Timeline.Count));
            // Each row reads title | text | optional thumbnail | date | [Edit]. The date is today
            // moved by the entry's Days, so Days -3 shows the date three days ago. The descending
            // Days sort puts the newest entry first.
            var expected = TestDevice.Store.Timeline.OrderByDescending(t => t.Days).Select(t => "- " + t.Title["en"] + " | " + t.Text["en"]
                + (t.File == null ? "" : " | [image " + TestDevice.Site + "api/Endpoint/Thumbnail/" + t.File + "]")
                + " | " + DateTime.Today.AddDays(t.Days).ToLongString() + " | [Edit]").ToArray();
            Assert.Equal(expected, rows);

            var first = TapOpensLoginByTicket("Add New", "%2fTimeline%2fEdit%2f0");
            // Two taps must give two different tickets, so every tap asks the server for a new
            // one.
            Assert.NotEqual(first, TapOpensLoginByTicket("FloatingActionButton", "%2fTimeline%2fEdit%2f0"));
            TapOpensLoginByTicket("Edit", "%2fTimeline%2fEdit%2f2");

            Assert.True(Screen.Tap("Thumbnail/2"));
            Assert.Contains("[image " + TestDevice.Site + "api/Endpoint/Image/2]", TestDevice.WaitFor(screen => screen.Contains("# Garden party")));
            // A socket error alert can appear while the image page loads; it is closed so Back
            // reaches the page and not the alert.
            DismissSocketErrors();
            Screen.Back();
            Assert.True(Screen.Tap("Thumbnail/5"));
            Assert.Contains("[VideoPlayer " + TestDevice.Site + "api/Endpoint/Video/5 ", TestDevice.WaitFor(screen => screen.Contains("# First steps")));
        }

        [Fact]
        public void MessagesListNewestFirstAndOpenTheirLinkAndTheWebsite()
        {
            // Its Url has no scheme, so the last part of the message test can tap a link that is
            // no absolute address.
            var relative = new TextData { ID = 3, Days = -30, Title = new() { ["en"] = "Old album" }, Body = new() { ["en"] = "Ask for the address." }, Url = "albums/old" };
            // The store is locked because the in-process server reads it on its own threads. The
            // finally block takes the message out again, so later tests see the store unchanged.
            lock (TestDevice.Store) TestDevice.Store.TextNotifications.Add(relative);
            try { MessagesListNewestFirstAndOpenTheirLink(); }
            finally { lock (TestDevice.Store) TestDevice.Store.TextNotifications.Remove(relative); }
        }

        private static void MessagesListNewestFirstAndOpenTheirLink()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            TestDevice.Open("Messages");
            var rows = Rows(TestDevice.WaitFor(screen => Rows(screen).Length == TestDevice.Store.TextNotifications.Count));
            // A "{site}" placeholder in a stored Url is shown as the test site's address.
            var expected = TestDevice.Store.TextNotifications.OrderByDescending(t => t.Days).Select(t => "- " + t.Title["en"] + " | " + t.Body["en"]
                + (t.Url == null ? "" : " | " + t.Url.Replace("{site}", TestDevice.Site))
                + " | " + DateTime.Today.AddDays(t.Days).ToLongString() + " | [Edit]").ToArray();
            Assert.Equal(expected, rows);

            // An absolute message link opens straight in the browser, without a sign-on ticket.
            Assert.True(Screen.Tap(TestDevice.Site + "Gallery/2"));
            Assert.Contains("url: " + TestDevice.Site + "Gallery/2", TestDevice.WaitFor(screen => screen.Contains("url: ")));
            TapOpensLoginByTicket("Add New", "%2fTextMessage%2fDetails%2f0");
            TapOpensLoginByTicket("Edit", "%2fTextMessage%2fDetails%2f1");

            // A link that is no absolute address opens nothing, and the app goes on.
            var opened = Phone.OpenedUrls.Count;
            Assert.True(Screen.Tap("albums/old"));
            Assert.Empty(Phone.Crashes);
            Assert.Equal(opened, Phone.OpenedUrls.Count);
        }

        [Fact]
        public void GuestCanNeitherAddNorEdit()
        {
            TestDevice.SignIn(TestDevice.Guest, TestDevice.GuestPassword);
            foreach (var page in new[] { "Timeline", "Messages" })
            {
                TestDevice.Open(page);
                // The page must show at least one row before the absent controls are checked; on a
                // page that had not yet loaded, they would be absent anyway.
                var screen = TestDevice.WaitFor(s => Rows(s).Length > 0);
                Assert.DoesNotContain("Add New", screen);
                Assert.DoesNotContain("[FloatingActionButton]", screen);
                Assert.DoesNotContain("[Edit]", screen);
            }
        }

        [Theory]
        [InlineData("green", "75ce66")]
        [InlineData("red", "c03b44")]
        [InlineData("purple", "b200ff")]
        [InlineData("yellow", "f0ca45")]
        [InlineData("orange", "0094ff")]
        public void FrameColourFollowsTheBulletClass(string bulletClass, string colour)
        {
            TestDevice.Launch();
            // Launch has set up the app first. The view cell is then built and bound on the app's
            // main thread, and its EntryFrame is read back for its border colour.
            var frame = Phone.Main.Invoke(() => new TimelineEntryViewCell { BindingContext = new TimelineEntry { Title = "t", BulletClass = bulletClass } }.FindByName<Frame>("EntryFrame"));
            Assert.Equal(Color.FromHex(colour), frame.BorderColor);
        }
    }
}
