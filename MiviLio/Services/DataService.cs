/*
 * Serves app data by choosing, for each change-tracking type, between the local SQL store and the
 * web service. Each list read compares the server's change date for that type, taken from a cached
 * tracking dictionary, with the locally saved date. Newer server data is fetched, merged into the
 * database and its date stored; otherwise local rows are read. Gallery contents follow their own
 * path that can clear and refill stored content. Uploads need FileContext set before the
 * two-argument Upload runs, and most other calls pass straight to the web service.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using MiviLio.Utilities;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Services.DataService))]

namespace MiviLio.Services
{
    public class DataService : IService, IMaintenanceService, IUploadService
    {
        #region Global Objects

        /// <summary>
        /// Static, so every DataService instance shares one web service, including the FileContext
        /// assigned to it during uploads.
        /// </summary>
        private static readonly WebService _webService = new WebService();

        /// <summary>
        /// Static and shared like the web service; it holds the stored rows and the per-type local
        /// change dates.
        /// </summary>
        private static readonly SqlService _sqlService = new SqlService();

        /// <summary>
        /// Bytes for the next upload. Upload(upload, progressDelegate) rejects null or empty
        /// values, so set this first, directly or through the three-argument overload; it is not
        /// cleared after use.
        /// </summary>
        public byte[] FileContext { get; set; }

        #endregion Global Objects

        #region Constructor

        public DataService()
        {
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Calls the web service directly, bypassing both the cache used by GetOnlineChangeDate and
        /// the connectivity check.
        /// </summary>
        public async Task<Dictionary<long, DateTime>> GetChangeTrackingList()
        {
            return await _webService.GetChangeTrackingList();
        }

        public async Task<List<GuestbookEntry>> GetGuestbookEntries()
        {
            return await GetListData(ChangeTrackingType.Guestbook, _webService.GetGuestbookEntries, _sqlService.GetGuestbookEntries);
        }

        public async Task<List<GalleryType>> GetGalleryTypes()
        {
            return await GetListData(ChangeTrackingType.GalleryTypes, _webService.GetGalleryTypes, _sqlService.GetGalleryTypes);
        }

        public async Task<List<Gallery>> GetGalleries(string languageCode)
        {
            // The lambdas capture languageCode so the parameterless delegates GetListData expects
            // can still pass it along.
            return await GetListData(ChangeTrackingType.Galleries, async () => await _webService.GetGalleries(languageCode), async () => await _sqlService.GetGalleries(languageCode));
        }

        public async Task<List<Language>> GetLanguages()
        {
            return await GetListData(ChangeTrackingType.Languages, _webService.GetLanguages, _sqlService.GetLanguages);
        }

        /// <summary>
        /// Stores the bytes on this instance before delegating, so a later Upload call without
        /// bytes reuses them.
        /// </summary>
        public async Task<long> Upload(Upload upload, ProgressDelegate progressDelegate, byte[] fileContext)
        {
            FileContext = fileContext;

            return await Upload(upload, progressDelegate);
        }

        #endregion Public Methods

        #region Maintenance Service

        public async Task<bool> GetUniqueState(string contentHash, DateTime? optionalTimestamp)
        {
            return await _webService.GetUniqueState(contentHash, optionalTimestamp);
        }

        #endregion Maintenance Service

        #region Utility Methods

        /// <summary>
        /// Only NetworkAccess.Internet counts as online; constrained or local-only access is
        /// treated as offline.
        /// </summary>
        public static bool InternetConnection => Connectivity.NetworkAccess == NetworkAccess.Internet;

        #endregion Utility Methods

        #region Private Methods

        /// <summary>
        /// Returns null when the cached value is not a dictionary or lacks this type's key. The
        /// cache key does not include the type, so one tracking dictionary serves every type.
        /// Offline, the lambda yields null paired with false, and the dictionary test then fails.
        /// The enum is cast to long to match the dictionary's keys.
        /// </summary>
        private async Task<DateTime?> GetOnlineChangeDate(ChangeTrackingType changeTrackingType)
        {
            return await Cache.GetFromCache("GetOnlineChangeDate", async () =>
            {
                if (InternetConnection)
                {
                    var onlineTrackingList = await _webService.GetChangeTrackingList();

                    return (onlineTrackingList, true);
                }

                return (null, false);
            }) is Dictionary<long, DateTime> changeList && changeList.ContainsKey((long)changeTrackingType)
                ? changeList[(long)changeTrackingType]
                : (DateTime?)null;
        }

        /// <summary>
        /// Supplies the default fresh-result handler, which merges the fetched rows and records the
        /// online date only when at least one row came back. Example: server date 10:00, local
        /// 09:00, web returns an empty list; nothing is saved, the local date stays 09:00, and the
        /// next call fetches again.
        /// </summary>
        private async Task<List<T>> GetListData<T>(ChangeTrackingType type, Func<Task<List<T>>> webMethod, Func<Task<List<T>>> sqlMethod) where T : new()
        {
            return await GetListData(type, webMethod, sqlMethod, async (List<T> newEntries, DateTime onlineDate) =>
            {
                if (newEntries.Count > 0)
                {
                    await _sqlService.MergeItems(newEntries);
                    await _sqlService.SaveLocalChangeDate(type, onlineDate);
                }
            });
        }

        private async Task<List<T>> GetListData<T>(ChangeTrackingType type, Func<Task<List<T>>> webMethod, Func<Task<List<T>>> sqlMethod, Func<List<T>, DateTime, Task> handleFreshResult) where T : new()
        {
            return await GetDataLogic(type, webMethod, sqlMethod, handleFreshResult);
        }

        /// <summary>
        /// CreateEmpty yields a new T, which for lists is an empty list. Stale local rows are not
        /// served when both dates are missing.
        /// </summary>
        private async Task<T> GetDataLogic<T>(ChangeTrackingType changeTrackingType, Func<Task<T>> webMethod, Func<Task<T>> sqlMethod, Func<T, DateTime, Task> handleFreshResult) where T : new()
        {
            var (comparison, onlineDate, localDate) = await GetComparison(changeTrackingType);

            // Example: online 10:00 and local 09:00 give TakeOnline; no online date and local
            // 09:00 give TakeLocal, so offline reads serve stored rows.
            switch (comparison)
            {
                case ChangeTrackingComparison.TakeLocal:
                    // The local change date is left unchanged on this path.
                    return await sqlMethod();

                case ChangeTrackingComparison.TakeOnline:
                    var result = await webMethod();

                    // TakeOnline guarantees a non-null onlineDate here. A null onlineDate with a
                    // non-null localDate is classified TakeLocal instead.
                    await handleFreshResult(result, onlineDate.Value);

                    return result;

                case ChangeTrackingComparison.CreateEmpty:
                default:
                    // CreateEmpty: return empty list to reflect incomplete data
                    return new T();
            }
        }

        /// <summary>
        /// Both dates null gives CreateEmpty. A missing local date, or an online date later than the
        /// local one, gives TakeOnline. Anything else, including offline with a local date present,
        /// gives TakeLocal.
        /// </summary>
        private async Task<(ChangeTrackingComparison comparison, DateTime? onlineDate, DateTime? localDate)> GetComparison(ChangeTrackingType changeTrackingType)
        {
            // The online date is resolved first, possibly with a web call, then the local date is
            // read synchronously from SQL.
            var (onlineDate, localDate) = await GetChangeDates(changeTrackingType);

            if (localDate == null && onlineDate == null)
            {
                return (ChangeTrackingComparison.CreateEmpty, onlineDate, localDate);
            }

            // && binds tighter than ||. Example: local null and online null is caught above, so
            // the TakeOnline branch with a null local date always has an online date.
            if (localDate == null || onlineDate != null && onlineDate.Value > localDate.Value)
            {
                return (ChangeTrackingComparison.TakeOnline, onlineDate, localDate);
            }

            // Equal dates land here too: online 09:00 and local 09:00 serve local rows.
            return (ChangeTrackingComparison.TakeLocal, onlineDate, localDate);
        }

        private async Task<(DateTime? onlineDate, DateTime? localDate)> GetChangeDates(ChangeTrackingType changeTrackingType)
        {
            var onlineDate = await GetOnlineChangeDate(changeTrackingType);
            var localDate = _sqlService.GetLocalChangeDates(changeTrackingType);

            return (onlineDate, localDate);
        }

        /// <summary>
        /// Invalidates every FFImageLoading cache type, then deletes the local database, so later
        /// reads find no local change date.
        /// </summary>
        public async void ResetAll()
        {
            await ImageService.Instance.InvalidateCacheAsync(CacheType.All);

            _sqlService.DeleteDatabase();
        }

        public Task<long> Upload()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Hands this instance's bytes to the shared web service, which performs the upload and
        /// reports through progressDelegate.
        /// </summary>
        public async Task<long> Upload(Upload upload, ProgressDelegate progressDelegate)
        {
            if (FileContext == null || FileContext.Length == 0)
            {
                throw new FileContextNotSetException();
            }

            _webService.FileContext = FileContext;

            // Because files can get big, no caching here
            return await _webService.Upload(upload, progressDelegate);
        }

        #endregion Private Methods

        #region Gallery Content

        /// <summary>
        /// Uses the Files change date for every gallery rather than a per-gallery date. Stored rows
        /// are returned only when they exist and the comparison is TakeLocal; otherwise the
        /// contents are fetched and saved under the online date.
        /// </summary>
        public async Task<List<GalleryContent>> GetGalleryContents(long galleryID, string languageCode)
        {
            var (comparison, onlineDate, localDate) = await GetComparison(ChangeTrackingType.Files);

            // CreateEmpty means neither date exists. An empty list is returned without touching the
            // database.
            if (comparison == ChangeTrackingComparison.CreateEmpty)
            {
                // Due to web service failure, data cannot be determine
                return new List<GalleryContent>();
            }

            // Read on TakeOnline as well, though only the TakeLocal check uses it.
            var local = await _sqlService.GetGalleryContents(galleryID, languageCode);

            if (local.Count > 0 && comparison == ChangeTrackingComparison.TakeLocal)
            {
                return local;
            }

            // Reached when TakeLocal but local is empty and offline. There is nothing to fetch,
            // and no date to store.
            if (onlineDate == null)
            {
                return new List<GalleryContent>();
            }

            // Example: local 09:00, online 10:00, stored rows present gives TakeOnline, so the web
            // result is fetched, stored content is cleared and the new rows are saved with 10:00.
            // With equal dates and no stored rows for this gallery, the fetch happens but nothing
            // is cleared.
            var onlineGalleryContents = await _webService.GetGalleryContents(galleryID, languageCode);

            // Delete if total new track
            if (localDate != null && onlineDate.HasValue && localDate.HasValue && onlineDate.Value > localDate.Value)
            {
                // ClearGalleryContent takes no gallery ID, and it runs before the fresh rows for
                // galleryID are saved.
                await _sqlService.ClearGalleryContent();
            }

            // onlineDate is non-null here because of the null check above.
            await _sqlService.SaveGalleryContent(onlineGalleryContents, galleryID, onlineDate.Value);

            return onlineGalleryContents;
        }

        #endregion Gallery Content

        #region Notification Content

        /// <summary>
        /// Passes straight to the web service, with no change tracking or local storage.
        /// </summary>
        public async Task<List<NotificationContent>> GetNotificationContentsByIDs(string notificationIDs, string languageCode)
        {
            return await _webService.GetNotificationContentsByIDs(notificationIDs, languageCode);
        }

        #endregion Notification Content

        #region Notification Contents

        public async Task<List<NotificationContent>> GetNotificationContentsByDate(DateTime sinceDate, string languageCode)
        {
            // Sorting runs after GetListData, so local, fetched and empty results all come back
            // with the newest Timestamp first.
            return (await GetListData(ChangeTrackingType.Notifications, async () => await _webService.GetNotificationContentsByDate(sinceDate, languageCode)
            , async () => await _sqlService.GetNotificationContentsByDate(sinceDate, languageCode)))
            .OrderByDescending(entry => entry.Timestamp)
            .ToList();
        }

        #endregion Notification Contents

        #region Timeline Entries

        public async Task<List<TimelineEntry>> GetTimeline(string languageCode)
        {
            // Ordered newest EntryDatetime first, whichever source supplied the entries.
            return (await GetListData(ChangeTrackingType.Timeline, async () => await _webService.GetTimeline(languageCode)
            , async () => await _sqlService.GetTimeline(languageCode)))
            .OrderByDescending(entry => entry.EntryDatetime)
            .ToList();
        }

        #endregion Timeline Entries

        #region Text Notifications

        public async Task<List<TextNotification>> GetTextNotifications(string languageCode)
        {
            // Ordered newest Timestamp first, whichever source supplied the entries.
            return (await GetListData(ChangeTrackingType.TextMessage, async () => await _webService.GetTextNotifications(languageCode)
            , async () => await _sqlService.GetTextNotifications(languageCode)))
            .OrderByDescending(entry => entry.Timestamp)
            .ToList();
        }

        #endregion Text Notifications

        #region Session

        public async Task SignOff(bool singleSession)
        {
            await _webService.SignOff(singleSession);
        }

        #endregion Session

        #region Guestbook

        public async Task<long> InsertGuestbookEntry(LanguageContent<GuestbookEntry> guestbookEntry)
        {
            return await _webService.InsertGuestbookEntry(guestbookEntry);
        }

        #endregion Guestbook

        #region Single Sign-On

        public async Task<string> GetSingleSignOnTicket()
        {
            return await _webService.GetSingleSignOnTicket();
        }

        #endregion Single Sign-On
    }
}
