/*
 * Checks when the app's service reads lists from the server, from its SQLite store, or gives
 * nothing. Each case empties the static memory cache through reflection to act as a new process.
 * It sets the local change date relative to the server's, stores a marker item and switches
 * connectivity. The result of IService then shows which source was used. The last test checks that
 * SqlService replaces items on merge and keeps one change-date row per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.StandIn;
using Microsoft.Extensions.Caching.Memory;
using MiviLio.Entities;
using MiviLio.Services;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace MiviLio.Tests
{
    public class CacheTests
    {
        // A new process starts with an empty memory cache (it keeps the server's change list 60 s).
        private static void NewProcess() => ((MemoryCache)typeof(Cache).GetField("_cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Compact(1);

        /// <summary>
        /// Casting the enum to long gives the key into the server's change list.
        /// </summary>
        private static DateTime ServerDate(ChangeTrackingType type) => TestDevice.Store.GetChangeTrackingList()[(long)type];

        /// <summary>Signed in on a fresh device with the local change date "none", "older" than the server's or the "same".</summary>
        private static SqlService Prepare(ChangeTrackingType type, string local)
        {
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword);
            // Waiting for the activity list lets the startup load finish before the cache is
            // emptied and the local date is written.
            TestDevice.WaitFor(screen => screen.Contains(" notifications"));
            NewProcess();
            var sql = new SqlService();
            // "older" stores the server date minus one day, "same" stores it unchanged, and "none"
            // stores nothing.
            if (local != "none") sql.SaveLocalChangeDate(type, ServerDate(type).AddDays(local == "older" ? -1 : 0)).Wait();
            return sql;
        }

        [Fact]
        public void AListSeenOnlineIsShownOfflineAfterARestart()
        {
            var folder = TestDevice.NewFolder();
            TestDevice.SignIn(TestDevice.Admin, TestDevice.AdminPassword, "--data", folder);
            Assert.Contains("Birthdays", TestDevice.Open("Galleries"));

            TestDevice.Launch("--data", folder);
            NewProcess();
            Screen.Offline();
            var screen = TestDevice.Open("Galleries");
            Assert.Contains("- [image ic_image.png] | Family | Image gallery", screen);
            Assert.Contains("- [image ic_videocam.png] | Birthdays | Video gallery", screen);
            Assert.DoesNotContain("no such table", screen);
        }

        [Theory]
        [InlineData(true, "none", "web")]
        [InlineData(true, "older", "web")]
        [InlineData(true, "same", "database")]
        [InlineData(false, "older", "database")]
        [InlineData(false, "none", "empty")]
        public void ListsComeFromTheServerOnlyWhenItsChangeDateIsNewer(bool online, string local, string source)
        {
            var sql = Prepare(ChangeTrackingType.Galleries, local);
            // The gallery "Stored" (ID 99) exists only locally, so its name shows that the list
            // came from the database.
            sql.MergeItems(new List<Gallery> { new Gallery { ID = 99, Name = "Stored" } }).Wait();
            // Connectivity is set after Prepare, so the sign-in itself ran online.
            Phone.Online = online;

            var names = DependencyService.Get<IService>().GetGalleries("en").Result.Select(g => g.Name);

            var web = TestDevice.Store.GetGalleries("en").Select(g => g.Name).ToList();
            // Online with no or an older date gives the web list, and online with the same date
            // gives "Stored". Offline with an older date still gives "Stored", and offline with no
            // date gives an empty list.
            Assert.Equal(source == "web" ? web : source == "database" ? new List<string> { "Stored" } : new List<string>(), names);
            if (source == "web")
            {
                Assert.Equal(ServerDate(ChangeTrackingType.Galleries), sql.GetLocalChangeDates(ChangeTrackingType.Galleries));
                // The count equals the web count, so the fetch replaced the local list and
                // "Stored" is gone.
                Assert.Equal(web.Count, sql.GetGalleries("en").Result.Count);
            }
        }

        [Theory]
        [InlineData(true, "same", 1, "stored")]
        [InlineData(true, "same", 3, "web")]
        [InlineData(true, "older", 1, "web, others cleared")]
        [InlineData(false, "same", 3, "empty")]
        [InlineData(false, "none", 1, "empty")]
        public void GalleryContentsFollowTheirOwnRule(bool online, string local, long galleryID, string result)
        {
            var sql = Prepare(ChangeTrackingType.Files, local);
            // One stored content per gallery 1 and 2, with file IDs 901 and 902, as the expected
            // results below show.
            sql.MergeItems(new[] { 1, 2 }.Select(id => new DatabaseGalleryContent(id, 1, new GalleryContent { FileID = 900 + id })).ToList()).Wait();
            Phone.Online = online;

            var contents = DependencyService.Get<IService>().GetGalleryContents(galleryID, "en").Result.Select(c => c.FileID);

            var web = TestDevice.Store.GetGalleryContents(galleryID, "en").Select(c => c.FileID).ToList();
            // With the same date, gallery 1 gives its stored 901, while gallery 3 has nothing
            // stored and is fetched. An older date fetches. Offline gives an empty list, even for
            // gallery 1 with no date.
            Assert.Equal(result == "stored" ? new List<long> { 901 } : result.StartsWith("web") ? web : new List<long>(), contents);
            if (result.StartsWith("web"))
            {
                Assert.Equal(web, sql.GetGalleryContents(galleryID, "en").Result.Select(c => c.FileID));
                Assert.Equal(ServerDate(ChangeTrackingType.Files), sql.GetLocalChangeDates(ChangeTrackingType.Files));
                // Gallery 2's stored item survives a fetch on the same date but is cleared when
                // the local date was older.
                Assert.Equal(result.EndsWith("cleared") ? 0 : 1, sql.GetGalleryContents(2, "en").Result.Count);
            }
        }

        [Fact]
        public void SqlServiceMergesByReplacingAndKeepsOneChangeDateAType()
        {
            TestDevice.Launch();
            var sql = new SqlService();
            Assert.Null(sql.GetLocalChangeDates(ChangeTrackingType.Timeline));
            // Building the service must create its tables before the app shows anything.
            Assert.DoesNotContain("no such table", Screen.Show());

            sql.MergeItems(new List<Language> { new Language { Code = "en" }, new Language { Code = "de" } }).Wait();
            sql.MergeItems(new List<Language> { new Language { Code = "es" } }).Wait();
            // The second merge replaced the whole table, so only "es" is left.
            Assert.Equal(new[] { "es" }, sql.GetLanguages().Result.Select(l => l.Code));

            var date = new DateTime(2026, 1, 2, 3, 4, 5);
            sql.SaveLocalChangeDate(ChangeTrackingType.Timeline, date).Wait();
            sql.SaveLocalChangeDate(ChangeTrackingType.Timeline, date.AddHours(1)).Wait();
            Assert.Equal(date.AddHours(1), sql.GetLocalChangeDates(ChangeTrackingType.Timeline));
            // Each enum value has one row, and only Timeline holds a date after both saves
            // overwrote it.
            Assert.Equal(Enum.GetValues(typeof(ChangeTrackingType)).Length, sql.GetLocalChangeDates().Count);
            Assert.Single(sql.GetLocalChangeDates(), c => c.ChangeDate != null);
        }
    }
}
