/*
 * Checks the shared helpers: Nominatim reverse lookups against the test site, content-type
 * detection, SHA-512 hashing, long date formatting and proportional resizing. The In helper runs a
 * call under a given culture, so culture-sensitive output can be checked with fixed expected
 * strings.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using PeldaRen.Entities.Shared;
using PeldaRen.Utilities.Shared;
using Xunit;

namespace MiviLio.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// The finally block puts the culture back even when the function throws, so later tests in
        /// the same thread keep their culture.
        /// </summary>
        private static T In<T>(string culture, Func<T> function)
        {
            var old = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try { return function(); }
            finally { CultureInfo.CurrentCulture = old; }
        }

        [Fact]
        public void NominatimAsksTheServerAndReadsCountryCodeAndDisplayName()
        {
            _ = TestDevice.Store;
            // Under de-DE a double would normally print with a comma. The URL must still read
            // 52.5163, so the coordinates are formatted independently of the culture.
            Assert.Equal(TestDevice.Site + "reverse/?addressdetails=1&zoom=18&format=jsonv2&accept-language=de&lat=52.5163&lon=13.3777",
                In("de-DE", () => NominatimUtility.GetUrlForRequest(52.5163, 13.3777, "de")));
            var answer = NominatimUtility.GetDetails(52.52, 13.38, "de").Result;
            Assert.Equal("de", NominatimUtility.GetCountryCode(answer));
            Assert.Equal("Brandenburger Tor, Pariser Platz, Mitte, Berlin, 10117, Deutschland", NominatimUtility.GetDisplayName(answer));
        }

        [Theory]
        [InlineData("IMAGE/JPG", "Photo.JPEG", ContentType.Image)]
        [InlineData("Video/MP4", "clip.Mp4", ContentType.Video)]
        [InlineData("image/gif", "animation.gif", ContentType.Unknown)]
        public void ContentTypesFromMimeTypeAndExtension(string mimeType, string fileName, ContentType expected)
        {
            // MIME type and file extension are matched without regard to case. A GIF counts as
            // Unknown, so it is neither image nor video.
            Assert.Equal(expected, ContentTypeUtility.GetContentType(mimeType));
            Assert.Equal(expected, ContentTypeUtility.GetContentTypeByExtension(fileName));
            bool image = expected == ContentType.Image, video = expected == ContentType.Video;
            // The three IsImage forms (enum extension, integer and MIME string) must agree with
            // one another, and so must the three IsVideo forms.
            Assert.Equal(new[] { image, image, image }, new[] { expected.IsImage(), ContentTypeUtility.IsImage((int)expected), ContentTypeUtility.IsImage(mimeType) });
            Assert.Equal(new[] { video, video, video }, new[] { expected.IsVideo(), ContentTypeUtility.IsVideo((int)expected), ContentTypeUtility.IsVideo(mimeType) });
        }

        [Fact]
        public void HashIsUpperCaseHexSha512OfBytesStreamFromItsPositionAndFile()
        {
            const string abc = "DDAF35A193617ABACC417349AE20413112E6FA4E89A97EA20A9EEEE64B55D39A2192992A274FC1A836BA3C23A3FEEBBD454D4423643CE80E2A9AC94FA54CA49F";
            Assert.Equal(abc, HashUtility.GenerateHash(Encoding.ASCII.GetBytes("abc")));
            // Hashing a stream starts at its current position, so skipping the two dashes gives
            // the same hash as the bytes "abc".
            var stream = new MemoryStream(Encoding.ASCII.GetBytes("--abc")) { Position = 2 };
            Assert.Equal(abc, HashUtility.GenerateHash(stream));
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "abc");
            Assert.Equal(abc, HashUtility.GenerateHash(file));
            // A file another reader holds open is hashed as well.
            using (File.OpenRead(file)) Assert.Equal(abc, HashUtility.GenerateHash(file));
            File.Delete(file);
        }

        [Theory]
        [InlineData(0, 0, 0, "Sunday, 13 December 2026")]
        [InlineData(14, 30, 0, "Sunday, 13 December 2026, 14:30")]
        [InlineData(0, 0, 30, "Sunday, 13 December 2026, 00:00")]
        public void LongDateStringShowsTheTimeUnlessMidnight(int hour, int minute, int second, string expected)
        {
            // The empty culture name is the invariant culture. Any non-zero time part adds hours
            // and minutes, so 00:00:30 shows ", 00:00".
            Assert.Equal(expected, In("", () => new DateTime(2026, 12, 13, hour, minute, second).ToLongString()));
        }

        [Theory]
        [InlineData(4000, 3000, 1200, 900)]
        [InlineData(3000, 4000, 900, 1200)]
        [InlineData(500, 500, 1200, 1200)]
        public void ProportionSetsTheLongerSideToTheMaximum(int width, int height, int newWidth, int newHeight)
        {
            // The longer side is set to 1200 and the other side keeps the ratio: 4000×3000 gives
            // 1200×900. A 500×500 image is scaled up to 1200×1200.
            var size = ProportionUtility.GetRelativeProportion(new Proportion(width, height), new Proportion(1200, 1200));
            Assert.Equal((newWidth, newHeight), (size.Width, size.Height));
        }
    }
}
