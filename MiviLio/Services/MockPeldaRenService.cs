/*
 * Implements IService with no network, storage or shared state, so its methods can be called in
 * any order. Each returns an already-completed task holding a new empty list, zero, false or an
 * empty string, or simply a completed task. Arguments are ignored.
 */
using PeldaRen.Entities.Shared.Endpoint;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiviLio.Services
{
    /// <summary>
    /// Returns empty results for every list and an empty tracking list. With this service,
    /// DataService-style logic sees no online dates.
    /// </summary>
    public class MockPeldaRenService : IService
    {
        #region Changing Tracking

        public Task<Dictionary<long, DateTime>> GetChangeTrackingList()
        {
            // An empty dictionary means no change type has an online date. A consumer like
            // DataService then yields CreateEmpty, or TakeLocal if local dates exist.
            return Task.FromResult(new Dictionary<long, DateTime>());
        }

        public Task<List<Gallery>> GetGalleries(string languageCode)
        {
            // A new list is built on each call, so a caller that adds to the result does not
            // change what later calls return.
            return Task.FromResult(new List<Gallery>());
        }

        public Task<List<GalleryType>> GetGalleryTypes()
        {
            return Task.FromResult(new List<GalleryType>());
        }

        public Task<List<GuestbookEntry>> GetGuestbookEntries()
        {
            return Task.FromResult(new List<GuestbookEntry>());
        }

        public Task<List<Language>> GetLanguages()
        {
            return Task.FromResult(new List<Language>());
        }

        #endregion Changing Tracking

        public Task<List<TimelineEntry>> GetTimeline(string languageCode)
        {
            return Task.FromResult(new List<TimelineEntry>());
        }

        public Task<List<TextNotification>> GetTextNotifications(string languageCode)
        {
            return Task.FromResult(new List<TextNotification>());
        }

        public Task<List<GalleryContent>> GetGalleryContents(long galleryID, string languageCode)
        {
            return Task.FromResult(new List<GalleryContent>());
        }

        /// <summary>
        /// Returns 0 without reading any bytes. DataService's parameterless Upload throws instead.
        /// </summary>
        public Task<long> Upload()
        {
            return Task.FromResult(0L);
        }

        public Task<bool> GetUniqueState(string contentHash, DateTime? optionalTimestamp)
        {
            // False for any hash and timestamp, including a null timestamp.
            return Task.FromResult(false);
        }

        public Task<List<NotificationContent>> GetNotificationContentsByIDs(string notificationIDs, string languageCode)
        {
            return Task.FromResult(new List<NotificationContent>());
        }

        public Task<List<NotificationContent>> GetNotificationContentsByDate(DateTime sinceDate, string languageCode)
        {
            return Task.FromResult(new List<NotificationContent>());
        }

        public Task SignOff(bool singleSession)
        {
            // Completes at once and does nothing with the singleSession flag.
            return Task.CompletedTask;
        }

        public Task<long> InsertGuestbookEntry(LanguageContent<GuestbookEntry> guestbookEntry)
        {
            // Nothing is stored; 0 is returned whatever entry is passed.
            return Task.FromResult(0L);
        }

        public Task<string> GetSingleSignOnTicket()
        {
            // An empty string rather than null, so callers get a usable string without a null
            // check.
            return Task.FromResult(string.Empty);
        }
    }
}
