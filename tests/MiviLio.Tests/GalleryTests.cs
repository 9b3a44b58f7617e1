/*
 * Drives the app on the test device against the local server to check the gallery screens: the
 * gallery list, image and video pages, admin-only add and edit links, sharing a JPEG, the action
 * button's renderer and the gallery value converters. Most tests sign in, open the Galleries menu
 * entry and tap items by their shown text, then read the screen as text until an expected piece
 * appears. Admin links are checked through the URLs the phone records. Each URL ends in a
 * single-sign-on ticket that must belong to the admin's session and must not have ended an earlier
 * URL.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Widget;
using MiviLio.Converters;
using MiviLio.Resx;
using PeldaRen.Entities.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class GalleryTests
    {
        /// <summary>
        /// Signs in and opens the gallery list, waiting until Birthdays, its last gallery, shows.
        /// It then taps the named gallery and returns the screen once thumbnail URLs appear.
        /// </summary>
        private static string OpenGallery(string account, string password, string gallery)
        {
            TestDevice.SignIn(account, password);
            TestDevice.Open("Galleries");
            TestDevice.WaitFor(screen => screen.Contains("Birthdays"));
            Assert.True(Screen.Tap(gallery));
            return TestDevice.WaitFor(screen => screen.Contains("Thumbnail/"));
        }

        // The rows' backgrounds of the shown gallery: whether each is the Accent colour.
        private static bool[] Tinted() => Phone.Main.Invoke(() =>
        {
            // Runs on the main thread because it reads the live list view's cells. Each cell's
            // view background is compared with the Accent resource, so the result holds one entry
            // per shown row, in list order.
            return TestDevice.Shown().FindByName<ListView>("ItemsListView").TemplatedItems
                .Select(cell => ((ViewCell)cell).View.BackgroundColor == (Color)Application.Current.Resources["Accent"]).ToArray();
        });

        // Taps the text and returns the URL the browser opens without its ticket, which must be a
        // fresh one of the admin's session.
        private static string TapOpensWithTicket(string text)
        {
            // The count taken before the tap lets the wait end only on a newly opened URL, and
            // limits the freshness check below to URLs opened earlier.
            int count = Phone.OpenedUrls.Count;
            Assert.True(Screen.Tap(text));
            TestDevice.WaitFor(screen => Phone.OpenedUrls.Count > count);
            var url = Phone.OpenedUrls.Last();
            // The ticket is everything after the last '='. The server's store must know it, and
            // its user must be the admin.
            var ticket = url.Substring(url.LastIndexOf('=') + 1);
            Assert.Equal(TestDevice.Admin, TestDevice.Store.Tickets[ticket].User.Email);
            Assert.DoesNotContain(Phone.OpenedUrls.Take(count), opened => opened.EndsWith(ticket));
            // Returned without the ticket, so callers can compare against a fixed prefix.
            return url.Substring(0, url.Length - ticket.Length);
        }

        [Fact]
        public void GalleriesListTheirContentsAndOpenItemsWithAdminLinks()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            TestDevice.Open("Galleries");
            var screen = TestDevice.WaitFor(s => s.Contains("Birthdays"));
            // Two image galleries come first, then two video galleries, each with its type's icon
            // and type text.
            Assert.Contains("- [image ic_image.png] | Family | Image gallery\n- [image ic_image.png] | Holidays | Image gallery\n"
                + "- [image ic_videocam.png] | Family videos | Video gallery\n- [image ic_videocam.png] | Birthdays | Video gallery", screen);

            // Both the Add New entry and the floating action button must open the gallery entry
            // editor for ID 0 through a ticket login.
            var create = TestDevice.Site + "Restricted/LoginByTicket?ReturnUrl=%2fRestricted%2fManageGalleryEntries%2f0&singleSignOnTicket=";
            Assert.Equal(create, TapOpensWithTicket("Add New"));
            Assert.Equal(create, TapOpensWithTicket("FloatingActionButton"));

            Assert.True(Screen.Tap("Family"));
            screen = TestDevice.WaitFor(s => s.Contains("Thumbnail/"));
            Assert.Contains("- [image " + TestDevice.Site + "api/Endpoint/Thumbnail/1] | [Edit]\n- [image " + TestDevice.Site + "api/Endpoint/Thumbnail/2] | [Edit]", screen);
            // Rows of an image gallery are not tinted with the Accent colour.
            Assert.Equal(new[] { false, false }, Tinted());
            // Edit on the first row opens file management for file 1.
            Assert.Equal(TestDevice.Site + "Restricted/LoginByTicket?ReturnUrl=%2fRestricted%2fManageFiles%2f%3FfileID%3D1&singleSignOnTicket=", TapOpensWithTicket("Edit"));

            Assert.True(Screen.Tap("Thumbnail/2"));
            Assert.Contains("# Grandma's garden", TestDevice.WaitFor(s => s.Contains("Image/2")));
            // The first Back returns to the gallery and the second to the gallery list.
            Screen.Back();
            Screen.Back();
            Assert.True(Screen.Tap("Family videos"));
            TestDevice.WaitFor(s => s.Contains("Thumbnail/6"));
            // The rows of a video gallery, by contrast, are tinted.
            Assert.Equal(new[] { true, true }, Tinted());
            Assert.True(Screen.Tap("Thumbnail/5"));
            // The wait also requires Loading to be gone, so the player line is checked only after
            // the video page has finished loading.
            Assert.Contains("# First steps\n[VideoPlayer " + TestDevice.Site + "api/Endpoint/Video/5 ", TestDevice.WaitFor(s => s.Contains("VideoPlayer") && !s.Contains("Loading")));
        }

        [Fact]
        public void GuestSeesNoAddOrEdit()
        {
            // A guest sees no Edit links in a gallery, and after Back the gallery list offers
            // neither Add New nor the floating button.
            var screen = OpenGallery(TestDevice.Guest, TestDevice.GuestPassword, "Family");
            Assert.DoesNotContain("[Edit]", screen);
            Screen.Back();
            screen = Screen.Show();
            Assert.Contains("# Galleries", screen);
            Assert.DoesNotContain("Add New", screen);
            Assert.DoesNotContain("FloatingActionButton", screen);
        }

        [Fact]
        public void ImagePageSharesTheDownloadedJpegThroughTheFileProvider()
        {
            OpenGallery(TestDevice.Admin, TestDevice.AdminPassword, "Family");
            Assert.True(Screen.Tap("Thumbnail/1"));
            Assert.Contains("# Sunday walk\n[image " + TestDevice.Site + "api/Endpoint/Image/1]\n[Share]", TestDevice.WaitFor(s => s.Contains("Share")));

            Assert.True(Screen.Tap("Share"));
            TestDevice.WaitFor(s => Phone.StartedIntents.Count > 0);
            // Exactly one intent is started: a chooser that wraps a send intent for a JPEG.
            var chooser = Assert.Single(Phone.StartedIntents);
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            var send = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal(Intent.ActionSend, send.Action);
            Assert.Equal("image/jpeg", send.Type);
            var uri = (Android.Net.Uri)send.GetParcelableExtra(Intent.ExtraStream);
            // Only the part of the URI up to its last '/' is compared. The cached file's name may
            // therefore vary, while the provider authority and the cache folder are fixed.
            Assert.Equal("content://" + Utilities.Constants.Sharing.Authority + "/cache/", uri.ToString().Substring(0, uri.ToString().LastIndexOf('/') + 1));
            using (var file = Android.App.Application.Context.ContentResolver.OpenInputStream(uri))
            {
                // FF D8 is the JPEG start-of-image marker, so the shared file holds the downloaded
                // image data.
                Assert.Equal(new[] { 0xFF, 0xD8 }, new[] { file.ReadByte(), file.ReadByte() });
            }

            // Shared on to MiviLio itself: the file provider names no path, and the share page takes the image.
            Phone.Launch(send);
            Assert.Contains("One image.", TestDevice.WaitFor(s => s.Contains("selected]")));
        }

        [Fact]
        public void ActionButtonTakesANewColour()
        {
            TestDevice.Launch();
            var tint = Phone.Main.Invoke(() =>
            {
                var button = new MiviLio.Views.FloatingActionButton { Color = Color.Red };
                // Creates whatever renderer is registered for the button type, with the current
                // activity as its context.
                var renderer = (ViewRenderer<MiviLio.Views.FloatingActionButton, FrameLayout>)Activator.CreateInstance(
                    Registrar.Registered.GetHandlerType(typeof(MiviLio.Views.FloatingActionButton)), Phone.CurrentActivity);
                renderer.SetElement(button);
                // The colour changes after SetElement. The tint read below is therefore Blue only
                // if the renderer follows property changes and does not keep the initial Red.
                button.Color = Color.Blue;
                // The first child of the renderer's FrameLayout carries the tint. Its default
                // colour is an Android ARGB int, so Blue is converted the same way before it is
                // compared.
                return renderer.Control.GetChildAt(0).BackgroundTintList.DefaultColor;
            });
            Assert.Equal(Color.Blue.ToAndroid().ToArgb(), tint);
        }

        [Fact]
        public void ShareWithStorageDeniedShowsThePrompt()
        {
            OpenGallery(TestDevice.Admin, TestDevice.AdminPassword, "Family");
            // The permission is denied before Share is tapped, so sharing hits the permission
            // check. The alert then shows, and no intent may be started.
            Phone.DeniedPermissions.Add("Storage");
            Assert.True(Screen.Tap("Thumbnail/1"));
            TestDevice.WaitFor(s => s.Contains("Share"));
            Assert.True(Screen.Tap("Share"));
            Assert.Contains("! Permission denied: The permission was denied. Please try again. [OK]", TestDevice.WaitFor(s => s.Contains("! Permission")));
            Assert.Empty(Phone.StartedIntents);
        }

        [Fact]
        public void VideoPagePlaysWithTheSessionAndStaysLoadingWhenRefused()
        {
            OpenGallery(TestDevice.Admin, TestDevice.AdminPassword, "Family videos");
            Assert.True(Screen.Tap("Thumbnail/5"));
            Assert.DoesNotContain("Loading", TestDevice.WaitFor(s => !s.Contains("Loading")));

            Screen.Back();
            // Clearing the server's sessions under the store's lock makes the next video request
            // unauthorized. The three-second wait then ends with Loading still shown and the
            // player marked as failed.
            lock (TestDevice.Store) TestDevice.Store.Sessions.Clear();
            Assert.True(Screen.Tap("Thumbnail/6"));
            Assert.Contains("Loading\n[VideoPlayer " + TestDevice.Site + "api/Endpoint/Video/6 failed]", TestDevice.WaitFor(s => !s.Contains("Loading"), 3));
        }

        [Theory]
        [InlineData(typeof(ContentTypeConverter), ContentType.Image, "Image")]
        [InlineData(typeof(ContentTypeConverter), ContentType.Video, "Video")]
        [InlineData(typeof(ContentTypeConverter), ContentType.Other, "Unknown")]
        [InlineData(typeof(TextGalleryTypeConverter), 1L, "ImageGallery")]
        [InlineData(typeof(TextGalleryTypeConverter), "2", "VideoGallery")]
        [InlineData(typeof(TextGalleryTypeConverter), null, "Unknown")]
        [InlineData(typeof(ImageGalleryTypeConverter), 1, "ic_image.png")]
        [InlineData(typeof(ImageGalleryTypeConverter), 2L, "ic_videocam.png")]
        [InlineData(typeof(ImageGalleryTypeConverter), 3, null)]
        [InlineData(typeof(ImageGalleryTypeConverter), null, null)]
        [InlineData(typeof(NegateBooleanConverter), true, false)]
        [InlineData(typeof(NegateBooleanConverter), false, true)]
        [InlineData(typeof(NegateBooleanConverter), null, true)]
        public void ConvertersMapEachBranch(Type converter, object value, object expected)
        {
            // Each converter is created fresh and called with object as the target type and with
            // the invariant culture.
            var result = ((IValueConverter)Activator.CreateInstance(converter)).Convert(value, typeof(object), null, CultureInfo.InvariantCulture);
            // For text results, the expected value is a resource key that is replaced by its text
            // in the resources' current culture. For example, "2" must give the text stored under
            // VideoGallery.
            if (result is string) expected = AppResources.ResourceManager.GetString((string)expected, AppResources.Culture);
            // Image sources are compared by file name and other results directly, null included.
            // For example, 3 yields no image, so null must equal the expected null.
            Assert.Equal(expected, (result as FileImageSource)?.File ?? result);
        }
    }
}
