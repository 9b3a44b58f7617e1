/*
 * Declares the asynchronous calls a client makes against the service. They read change-tracking
 * timestamps, guestbook entries, gallery types, galleries and their contents, the timeline,
 * notifications and languages. They also check uniqueness, upload, sign off and add guestbook
 * entries. Most content reads take a language code, so their results are requested per language.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeldaRen.Entities.Shared.Endpoint
{
    public interface IService
    {
        Task<Dictionary<long, DateTime>> GetChangeTrackingList();
        Task<List<GuestbookEntry>> GetGuestbookEntries();
        Task<List<GalleryType>> GetGalleryTypes();
        Task<List<Gallery>> GetGalleries(string languageCode);
        Task<List<TimelineEntry>> GetTimeline(string languageCode);
        Task<List<TextNotification>> GetTextNotifications(string languageCode);
        Task<List<GalleryContent>> GetGalleryContents(long galleryID, string languageCode);
        Task<List<Language>> GetLanguages();
        Task<long> Upload();
        Task<bool> GetUniqueState(string contentHash, DateTime? optionalTimestamp);
        Task<List<NotificationContent>> GetNotificationContentsByIDs(string notificationIDs, string languageCode);
        Task<List<NotificationContent>> GetNotificationContentsByDate(DateTime sinceDate, string languageCode);
        Task SignOff(bool singleSession);
        /// <summary>
        /// The entry travels inside LanguageContent, so its language code goes with it in the same
        /// payload.
        /// </summary>
        Task<long> InsertGuestbookEntry(LanguageContent<GuestbookEntry> guestbookEntry);
        Task<string> GetSingleSignOnTicket();
    }
}
