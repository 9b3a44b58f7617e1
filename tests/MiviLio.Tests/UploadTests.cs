/*
 * Tests the path of shared or picked files to the server, from the share page through upload to
 * stored records, gallery links and activities. They also test the device-side image service, the
 * summary text and the progress-reporting upload content. Uploads go to the in-process server
 * store, which lasts for the whole run. Each test instance notes the highest file ID when it is
 * created, and Dispose removes anything newer. Test files are real JPEGs drawn with SkiaSharp,
 * some with a hand-built EXIF block, so orientation, date and position handling can be checked
 * against known values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;
using Android.StandIn;
using MiviLio.Backend;
using MiviLio.Services;
using MiviLio.Utilities;
using MiviLio.ViewModels;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class UploadTests : IDisposable
    {
        /// <summary>
        /// A random background colour gives every generated JPEG different bytes, and so a
        /// different hash. Without it, a repeated upload would be rejected as "not unique", and
        /// Stored's Single could match more than one file.
        /// </summary>
        private static readonly Random Colors = new Random();

        // The server serves the whole run: what a test uploads goes again, with its activities.
        private readonly long _lastFile = TestDevice.Store.Files.Max(f => f.ID);

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards. Each test
        /// therefore removes only the files stored after its own start, and their File activities.
        /// </summary>
        public void Dispose()
        {
            lock (TestDevice.Store) TestDevice.Store.Files.RemoveAll(f => f.ID > _lastFile);
            lock (TestDevice.Store) TestDevice.Store.Activities.RemoveAll(a => a.Type == NotificationTypes.File && a.Ref > _lastFile);
        }

        // A JPEG of a new colour with a red top-left quarter; with an orientation, an EXIF APP1
        // segment (big-endian TIFF) holds it, the date 2019:07:14 15:30:00 and GPS 48°30'36", 16°15'.
        private static byte[] Jpeg(int width, int height, int orientation = 0, string latRef = "N", string lonRef = "E")
        {
            byte[] pixels;
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            using (var red = new SKPaint { Color = SKColors.Red })
            {
                // The green and blue parts are random, with blue at least 155. Red stays 0, so
                // only the drawn quarter reads as red in the pixel checks.
                canvas.Clear(new SKColor(0, (byte)Colors.Next(100), (byte)(155 + Colors.Next(100))));
                // The red block fills the top-left quarter, which shows where the picture ended up
                // after turning.
                canvas.DrawRect(0, 0, width / 4f, height / 4f, red);
                pixels = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
            }
            // Without an orientation the plain encoder output is returned, carrying no EXIF date
            // or position.
            if (orientation == 0) return pixels;

            var tiff = new List<byte>();
            // These helpers write big-endian values, as the "MM" byte-order mark requires. Entry
            // writes the 12-byte IFD entry: tag, type, count and a 4-byte value or offset.
            void U16(int v) => tiff.AddRange(new[] { (byte)(v >> 8), (byte)v });
            void U32(int v) { U16(v >> 16); U16(v & 0xFFFF); }
            void Entry(int tag, int type, int count, int value) { U16(tag); U16(type); U32(count); U32(value); }
            // TIFF header: byte order, magic 42, then IFD0 at offset 8, straight after these 8
            // bytes.
            tiff.AddRange(Encoding.ASCII.GetBytes("MM")); U16(42); U32(8);
            U16(3); // IFD0 at 8; the date follows it at 50, the GPS IFD at 70, its rationals at 124
            // The orientation SHORT sits in the high half of the 4-byte value field, hence the
            // shift by 16. IFD0 is 2 + 3×12 + 4 = 42 bytes, so the 20-byte date starts at 50 and
            // the GPS IFD at 70.
            Entry(0x112, 3, 1, orientation << 16); Entry(0x132, 2, 20, 50); Entry(0x8825, 4, 1, 70); U32(0);
            tiff.AddRange(Encoding.ASCII.GetBytes("2019:07:14 15:30:00\0"));
            U16(4);
            // The reference letters are 2-byte ASCII values placed left in the field, hence the
            // shift by 24. The GPS IFD is 2 + 4×12 + 4 = 54 bytes, so latitude's three rationals
            // start at 124 and longitude's at 124 + 24 = 148.
            Entry(1, 2, 2, latRef[0] << 24); Entry(2, 5, 3, 124); Entry(3, 2, 2, lonRef[0] << 24); Entry(4, 5, 3, 148); U32(0);
            // Latitude is 48/1, 30/1 and 3600/100 (36 seconds), so 48 + 30/60 + 36/3600 = 48.51.
            // Longitude is 16 + 15/60 + 0 = 16.25. S and W make them negative.
            foreach (var part in new[] { 48, 1, 30, 1, 3600, 100, 16, 1, 15, 1, 0, 1 }) U32(part);
            // The APP1 length counts its own 2 bytes and the 6-byte "Exif\0\0" header, along with
            // the TIFF data.
            var length = 8 + tiff.Count;
            // The new segment opens with its own SOI marker, so the first two bytes of the encoded
            // JPEG (its SOI) are skipped.
            return new byte[] { 0xFF, 0xD8, 0xFF, 0xE1, (byte)(length >> 8), (byte)length }
                .Concat(Encoding.ASCII.GetBytes("Exif\0\0")).Concat(tiff).Concat(pixels.Skip(2)).ToArray();
        }

        private static string Write(string name, byte[] content)
        {
            // Each file goes into a fresh folder from TestDevice.NewFolder, so equal names from
            // different tests never clash.
            var path = Path.Combine(Directory.CreateDirectory(TestDevice.NewFolder()).FullName, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        private static string Share(string folder, string account, params string[] files)
        {
            // Launches the app as the share target for the given files and account, then waits for
            // either the gallery chooser or the no-permission text.
            TestDevice.Launch(new[] { "--data", folder, "--account", account, "--share" }.Concat(files).ToArray());
            return TestDevice.WaitFor(s => s.Contains("selected]") || s.Contains("No permission"));
        }

        private static string Upload(int lines)
        {
            Assert.True(Screen.Tap("Upload"));
            // Each upload result line holds "uploaded as file" or "not unique". Split gives one
            // more piece than there are matches, hence the minus 2. The wait allows 60 instead of
            // the default.
            return TestDevice.WaitFor(s => s.Split("uploaded as file").Length + s.Split("not unique").Length - 2 >= lines, 60);
        }

        /// <summary>
        /// Finds the stored record by the hash of the local file's bytes.
        /// </summary>
        private static FileData Stored(string path) => TestDevice.Store.Files.Single(f => f.Hash == HashUtility.GenerateHash(File.ReadAllBytes(path)));

        private static readonly DateTime? Taken = new DateTime(2019, 7, 14, 15, 30, 0);

        /// <summary>
        /// Coordinates are rounded to 6 places, so values computed from the rationals compare
        /// exactly with 48.51 and 16.25.
        /// </summary>
        private static (DateTime?, double, double) Position(Metadata m) => (m.Taken, Math.Round(m.Latitude.Value, 6), Math.Round(m.Longitude.Value, 6));

        private static long[] Galleries(FileData file) => file.Galleries.Select(g => g.Gallery).OrderBy(id => id).ToArray();

        // The app's temporary copies: .bin files in the temp folder with the file's content.
        private static int Copies(string path) => Directory.GetFiles(Path.GetTempPath(), "*.bin")
            .Count(bin => { try { return File.ReadAllBytes(bin).SequenceEqual(File.ReadAllBytes(path)); } catch (IOException) { return false; } });

        [Fact]
        public void SharedFilesUploadIntoChosenGalleriesOnceAndTheirCopiesGoOnLeaving()
        {
            var folder = TestDevice.NewFolder();
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword, "--data", folder);
            TestDevice.Open("Settings");
            // With on-device resizing on, the 2400×1600 photo has to reach the server already
            // scaled.
            Assert.True(Screen.Toggle("Resize images on the device"));
            // Orientation 6 means a quarter turn clockwise. The S and W references make both
            // coordinates negative.
            var photo = Write("photo.jpg", Jpeg(2400, 1600, 6, "S", "W"));
            var plain = Write("plain.jpg", Jpeg(300, 200));
            // A made-up clip; the trailing Guid keeps its hash unique.
            var video = Write("clip.mp4", Encoding.ASCII.GetBytes("\0\0\0\u0014ftypisom" + Guid.NewGuid()));

            var screen = Share(folder, TestDevice.Admin, photo, plain, video);
            Assert.Contains("2 images and one video.", screen);
            Assert.False(TestDevice.Shown().IsBusy);
            Assert.Contains("Image\n", screen);
            Assert.Contains("Video\n", screen);
            // Sharing leaves exactly one temporary .bin copy per file. Copies skips a .bin file
            // that cannot be read (IOException) instead of failing.
            Assert.Equal(3, new[] { photo, plain, video }.Sum(Copies));
            Assert.True(Screen.Tap("1 gallery selected"));
            Assert.Contains("- [switch Family: on]\n- [switch Holidays: off]", Screen.Show());
            Assert.True(Screen.Toggle("Holidays"));
            Screen.Back();
            // Images and the video have separate gallery choices. Turning on Holidays changes only
            // the image choice to two galleries; the video keeps one.
            screen = TestDevice.WaitFor(s => s.Contains("[2 galleries selected]"));
            Assert.Contains("[1 gallery selected]", screen);
            Assert.Equal(3, new[] { photo, plain, video }.Sum(Copies));

            screen = Upload(3);
            var (stored, storedPlain, storedVideo) = (Stored(photo), Stored(plain), Stored(video));
            Assert.Contains($"photo.jpg: uploaded as file {stored.ID}.\n\nplain.jpg: uploaded as file {storedPlain.ID}.\n\nclip.mp4: uploaded as file {storedVideo.ID}.", screen);
            // The two images go to galleries 1 and 2, the video only to 3. Each file also gets a
            // File activity.
            Assert.Equal(new long[] { 1, 2 }, Galleries(stored));
            Assert.Equal(new long[] { 1, 2 }, Galleries(storedPlain));
            Assert.Equal(new long[] { 3 }, Galleries(storedVideo));
            Assert.All(new[] { stored, storedPlain, storedVideo }, file => Assert.Contains(TestDevice.Store.Activities, a => a.Type == NotificationTypes.File && a.Ref == file.ID));

            // EXIF date and position; turned upright and made to fit 1200 on the device.
            Assert.Equal((Taken, -48.51, -16.25), Position(stored.Metadata));
            Assert.Null(storedPlain.Metadata.Taken);
            using (var upright = SKBitmap.Decode(stored.Bytes))
            {
                // Turned upright, 2400×1600 becomes 1600×2400, and fitting into 1200 gives
                // 800×1200. The red quarter moves from top-left to top-right.
                Assert.Equal((800, 1200), (upright.Width, upright.Height));
                Assert.True(upright.GetPixel(780, 20).Red > 200 && upright.GetPixel(20, 20).Red < 50);
            }

            // Leaving the page (the menu's first choice after a shared start only marks its row).
            Assert.True(Screen.Menu());
            Assert.True(Screen.Tap("Timeline"));
            // WaitFor returns the screen when its time runs out. If the menu is still showing
            // after 2, a second entry is tapped.
            if (TestDevice.WaitFor(s => !s.Contains("# Menu"), 2).Contains("# Menu")) Assert.True(Screen.Tap("Activities"));
            TestDevice.WaitFor(s => !s.Contains("# Upload files"));
            // Leaving the page deletes the temporary copies and unregisters the view model's
            // connectivity listener.
            Assert.Equal(0, new[] { photo, plain, video }.Sum(Copies));
            Assert.DoesNotContain(TestDevice.ConnectivityListeners(), listener => listener is FileSharingViewModel);

            var count = TestDevice.Store.Files.Count;
            // Sharing a file the server already holds adds nothing; the upload answers "not
            // unique".
            Assert.Contains("One image.", Share(folder, TestDevice.Admin, plain));
            Assert.Contains("plain.jpg: not unique, the file is already there.", Upload(1));
            Assert.Equal(count, TestDevice.Store.Files.Count);
        }

        [Fact]
        public void GuestSharingSeesNoPermission()
        {
            var folder = TestDevice.NewFolder();
            TestDevice.SignIn(TestDevice.Guest, TestDevice.GuestPassword, "--data", folder);
            var screen = Share(folder, TestDevice.Guest, Write("guest.jpg", Jpeg(40, 30)));
            // A guest gets the refusal text and no Upload button.
            Assert.Contains("No permission\nYour account may not upload files.", screen);
            Assert.DoesNotContain("[Upload]", screen);
        }

        [Fact]
        public void AddButtonOnAGalleryPicksFilesForTheSharePageWithThatGallery()
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            TestDevice.Open("Galleries");
            TestDevice.WaitFor(s => s.Contains("Holidays"));
            Assert.True(Screen.Tap("Holidays"));
            TestDevice.WaitFor(s => s.Contains("[FloatingActionButton]"));

            // With storage permission denied, the floating button must leave the user on the
            // gallery page, with no picker and no ArgumentNullException.
            Phone.DeniedPermissions.Add("Storage");
            Assert.True(Screen.Tap("FloatingActionButton"));
            var denied = TestDevice.WaitFor(s => false, 2);
            Assert.Contains("# Holidays", denied);
            Assert.DoesNotContain("ArgumentNullException", denied);
            Assert.False(Phone.PickerPending);
            Phone.DeniedPermissions.Clear();

            // A cancelled picker answers with nothing.
            var cancelled = Phone.Main.Invoke(() => DependencyService.Get<IPicturePicker>().OpenGallery("Select an image", ContentType.Image));
            TestDevice.WaitFor(s => Phone.PickerPending);
            Assert.True(Screen.Files());
            Assert.True(cancelled.Wait(TimeSpan.FromSeconds(10)));
            Assert.Null(cancelled.Result);

            Assert.True(Screen.Tap("FloatingActionButton"));
            TestDevice.WaitFor(s => Phone.PickerPending);
            Assert.Equal("Select an image", Phone.Toasts.Last());
            var pick = (Intent)Phone.StartedIntents.Last().GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal((Intent.ActionGetContent, "image/*"), (pick.Action, pick.Type));

            var (first, second) = (Write("first.jpg", Jpeg(64, 48)), Write("second.jpg", Jpeg(48, 64)));
            Assert.True(Screen.Files(first, second));
            // Files picked from a gallery's button open the share page with two galleries selected
            // and no video section.
            var screen = TestDevice.WaitFor(s => s.Contains("selected]"));
            Assert.Contains("2 images.", screen);
            Assert.Contains("[2 galleries selected]", screen);
            Assert.DoesNotContain("Video\n", screen);
            Upload(2);
            Assert.Equal(new long[] { 1, 2 }, Galleries(Stored(first)));
            Assert.Equal(new long[] { 1, 2 }, Galleries(Stored(second)));
        }

        [Theory]
        [InlineData(1, "N", "E", 1200, 800, 20, 20)]
        [InlineData(3, "S", "E", 1200, 800, 1180, 780)]
        [InlineData(8, "N", "W", 800, 1200, 20, 1180)]
        public void ImageServiceReadsExifAndTurnsByOrientation(int orientation, string latRef, string lonRef, int width, int height, int redX, int redY)
        {
            var image = Jpeg(2400, 1600, orientation, latRef, lonRef);
            var service = new MiviLio.Droid.ImageService();

            // Whatever the orientation, date and position are read the same way; only the signs
            // follow the references.
            Assert.Equal((Taken, latRef == "S" ? -48.51 : 48.51, lonRef == "W" ? -16.25 : 16.25), Position(service.GetMetadata(image)));

            // ResizeImage turns the picture upright and fits it into 1200×1200. Orientation 3
            // turns it half round, so the red corner ends bottom-right. Orientation 8 turns it a
            // quarter anticlockwise, so red ends bottom-left. The opposite corner must stay not
            // red.
            using (var result = SKBitmap.Decode(service.ResizeImage(image, 1200, 1200, 90)))
            {
                Assert.Equal((width, height), (result.Width, result.Height));
                Assert.True(result.GetPixel(redX, redY).Red > 200);
                Assert.True(result.GetPixel(width - redX, height - redY).Red < 50);
            }
            // The last argument is the JPEG quality: a lower value must give fewer bytes.
            Assert.True(service.ResizeImage(image, 1200, 1200, 20).Length < service.ResizeImage(image, 1200, 1200, 90).Length);
        }

        [Theory]
        [InlineData(0, 0, "No images and no videos.")]
        [InlineData(1, 0, "One image.")]
        [InlineData(0, 1, "One video.")]
        [InlineData(1, 1, "One image and one video.")]
        [InlineData(1, 3, "One image and 3 videos.")]
        [InlineData(4, 1, "4 images and one video.")]
        [InlineData(0, 2, "2 videos.")]
        [InlineData(5, 0, "5 images.")]
        [InlineData(2, 3, "2 images and 3 videos.")]
        public void SummaryCountsImagesAndVideos(int images, int videos, string summary)
        {
            var files = Enumerable.Range(0, images).Select(i => new FileSharing { ContentType = ContentType.Image })
                .Concat(Enumerable.Range(0, videos).Select(i => new FileSharing { ContentType = ContentType.Video })).ToList();
            // The summary spells out a count of one as "One" or "one", writes larger counts as
            // digits, and leaves out a kind with none unless both are zero.
            Assert.Equal(summary, new FileSharingViewModel(files, null).FileSummary);
        }

        [Fact]
        public async System.Threading.Tasks.Task ProgressStreamContentReportsEveryChunk()
        {
            var reports = new List<(long, long, long)>();
            // 70000 bytes read through a 32768-byte buffer arrive as 32768, 32768 and 70000 −
            // 65536 = 4464. Each report holds the chunk size, the running total and the expected
            // length.
            var content = new ProgressStreamContent(new MemoryStream(new byte[70000]), 32768) { Progress = (b, t, e) => reports.Add((b, t, e)) };
            var sent = new MemoryStream();
            await content.CopyToAsync(sent);
            Assert.Equal(70000, sent.Length);
            Assert.Equal(new[] { (32768L, 32768L, 70000L), (32768L, 65536L, 70000L), (4464L, 70000L, 70000L) }, reports);
        }
    }
}
