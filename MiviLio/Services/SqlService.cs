/*
 * Local SQLite store behind the same IService interface as the web client, holding list tables,
 * per-gallery content and one change date per ChangeTrackingType. Each method opens a new
 * SQLiteAsyncConnection on the path from IFileService, and most create their table before reading
 * or writing, so a new database yields empty results instead of errors. Only MergeItems is
 * serialized through the static semaphore. GetLocalChangeDates always reports every
 * ChangeTrackingType, with null dates for types never saved. Members that only the remote side
 * serves throw NotImplementedException.
 */
namespace MiviLio.Services
{
    using MiviLio.Entities;
    using MiviLio.Models;
    using PeldaRen.Entities.Shared;
    using PeldaRen.Entities.Shared.Endpoint;
    using SQLite;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class SqlService : IService
    {
        #region members

        /// <summary>
        /// Static and limited to one holder, so concurrent MergeItems calls across all instances
        /// run one at a time.
        /// </summary>
        private static SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);
        #endregion

        public Task<Dictionary<long, DateTime>> GetChangeTrackingList()
        {
            throw new NotImplementedException();
        } 

        public async Task<List<GuestbookEntry>> GetGuestbookEntries()
        {
            return await GetListItems<GuestbookEntry>();
        }

        public async Task<List<GalleryType>> GetGalleryTypes()
        {
            return await GetListItems<GalleryType>();
        }

        public async Task<List<Gallery>> GetGalleries(string languageCode)
        {
            var galleries = await GetListItems<Gallery>();
            // Sorted in memory, highest SortIndex first; languageCode plays no part in the local
            // read.
            return galleries.OrderByDescending(item => item.SortIndex).ToList();
        }

        public async Task<List<Language>> GetLanguages()
        {
            return await GetListItems<Language>();
        }

        /// <summary>
        /// Creates the table if needed, then reads every row; any exception yields an empty list,
        /// so a failed read looks the same as an empty table.
        /// </summary>
        private async Task<List<T>> GetListItems<T>() where T : new()
        {
            try
            {
                var connection = GetConnection();
                await connection.CreateTableAsync<T>();

                return await connection.Table<T>().ToListAsync();
            }
            catch
            {
                return await Task.Run(() => new List<T>());
            }
        }

        public async Task ClearLanguageRelatedInformation()
        {
            var connection = GetConnection();

            // Table created first so the delete works on a fresh database.
            await connection.CreateTableAsync<Gallery>();
            await connection.DeleteAllAsync<Gallery>();

            // The row is set to DateTime.MinValue rather than removed, so GetLocalChangeDates then
            // reports MinValue, not null, for Galleries.
            await SaveLocalChangeDate(ChangeTrackingType.Galleries, DateTime.MinValue);
        }

        /// <summary>
        /// Replaces the whole table with the given list; delete and insert run in one transaction,
        /// so a failed insert leaves the table as it was.
        /// </summary>
        public async Task MergeItems<T>(List<T> mergeEntites) where T : new()
        {
            // Awaited before the try, so finally releases only a semaphore that was actually
            // acquired.
            await _semaphoreSlim.WaitAsync();

            try
            {
                var sqlConnection = GetConnection();

                await sqlConnection.CreateTableAsync<T>();

                await sqlConnection.RunInTransactionAsync(connection =>
                {
                    connection.DeleteAll<T>();
                    // false because this already runs inside RunInTransactionAsync.
                    connection.InsertAll(mergeEntites, false);
                });
            }
            catch (SQLiteException x) when (x.Message.Equals("Constraint"))
            {
                return;
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task SaveLocalChangeDate(ChangeTrackingType changeTrackingType, DateTime dateTime)
        {
            var connection = GetConnection();
            await connection.CreateTableAsync<ChangeTracking>();

            // Looks up by primary key with the enum's integer value, the same value written to
            // Type on insert; .Result waits for the lookup synchronously.
            var changeDate = connection.FindAsync<ChangeTracking>((int)changeTrackingType).Result;

            // First save for a type inserts a row; later saves update that row in place.
            if (changeDate == null)
            {
                await connection.InsertAsync(new ChangeTracking { Type = (int)changeTrackingType, ChangeDate = dateTime });
                return;
            }

            changeDate.ChangeDate = dateTime;
            await connection.UpdateAsync(changeDate);
        }

        public DateTime? GetLocalChangeDates(ChangeTrackingType changeTrackingType)
        {
            // ConsolidateChangeTrackings supplies an entry for every defined ChangeTrackingType,
            // so the lookup finds one; ChangeDate is null when that type was never saved.
            return GetLocalChangeDates().FirstOrDefault(item => item.Type == (int)changeTrackingType).ChangeDate;
        }

        /// <summary>
        /// Synchronous read; on any failure it still returns one null-date entry per
        /// ChangeTrackingType.
        /// </summary>
        public List<ChangeTracking> GetLocalChangeDates()
        {
            try
            {
                var connection = GetConnection();
                // Created first, as in GetListItems, so a fresh database reads an empty table.
                connection.CreateTableAsync<ChangeTracking>().Wait();
                var changeTrackingList = connection.Table<ChangeTracking>().ToListAsync().Result;

                return ConsolidateChangeTrackings(changeTrackingList);
            }
            catch
            {
                return ConsolidateChangeTrackings(new List<ChangeTracking>());
            }             
        }

        /// <summary>
        /// Default flags open read/write and create the file when absent; the parent directory is
        /// made first so the file can be created there.
        /// </summary>
        private SQLiteAsyncConnection GetConnection(SQLiteOpenFlags sQLiteOpenFlags = 
            SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite)
        {
            string dbPath = DependencyService.Get<IFileService>().GetDatabaseFilename();

            if (!Directory.Exists(Path.GetDirectoryName(dbPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            }

            return new SQLiteAsyncConnection(dbPath, sQLiteOpenFlags);
        }

        /// <summary>
        /// Appends to and returns the same list. Example: stored rows only for Galleries give
        /// Galleries with its date plus a null-date entry for Files and each other enum value.
        /// </summary>
        private List<ChangeTracking> ConsolidateChangeTrackings(List<ChangeTracking> inputList)
        {
            foreach (var item in Enum.GetValues(typeof(ChangeTrackingType)))
            {
                if (!inputList.Any(ct => ct.Type == (int)item))
                {
                    inputList.Add(new ChangeTracking { Type = (int)item, ChangeDate = null });
                }
            }

            return inputList;
        }

        /// <summary>
        /// Deletes the file only; the next GetConnection creates a new, empty database at the same
        /// path.
        /// </summary>
        internal void DeleteDatabase()
        {
            string dbPath = DependencyService.Get<IFileService>().GetDatabaseFilename();

            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }
        }

        public Task<long> Upload(Upload upload)
        {
            throw new NotImplementedException();
        }

        public Task<long> Upload()
        {
            throw new NotImplementedException();
        }

        public async Task<bool> GetUniqueState(string contentHash, DateTime? optionalTimestamp)
        {            
            throw new NotImplementedException();
        }

        public async Task<List<GalleryContent>> GetGalleryContents(long galleryID, string languageCode)
        {
            var sqlConnection = GetConnection();
            await sqlConnection.CreateTableAsync<DatabaseGalleryContent>();

            // Rows of one gallery in ascending SortIndex, the order SaveGalleryContent numbered
            // them in.
            var storedContents = await sqlConnection.Table<DatabaseGalleryContent>()
              .Where(item => item.GalleryID == galleryID)
              .OrderBy(item => item.SortIndex).ToListAsync();

            // Only Caption, FileID and ContentType are copied back; languageCode is not used here.
            return storedContents.ConvertAll(item => new GalleryContent
            {
                Caption = item.Caption,
                FileID = item.FileID,
                ContentType = item.ContentType                
            });
        }

        internal async Task SaveGalleryContent(List<GalleryContent> galleryContent, long galleryID, DateTime date)
        {
            // sortIndex++ inside ConvertAll numbers the items 1, 2, 3 in list order.
            var sortIndex = 1;
            var items = galleryContent.ConvertAll(item => new DatabaseGalleryContent(galleryID, sortIndex++, item));

            var sqlConnection = GetConnection();
            await sqlConnection.CreateTableAsync<DatabaseGalleryContent>();

            // Removes only this gallery's rows before the insert, so saving the same gallery twice
            // replaces its content instead of duplicating it.
            await sqlConnection.Table<DatabaseGalleryContent>().Where(item => item.GalleryID == galleryID).DeleteAsync();

            await sqlConnection.InsertAllAsync(items, true);

            // The given date is stored as the Files change date once the rows are written.
            await SaveLocalChangeDate(ChangeTrackingType.Files, date);
        }

        /// <summary>
        /// Empties content of every gallery; the Files change date is left as it was.
        /// </summary>
        internal async Task ClearGalleryContent()
        {
            var sqlConnection = GetConnection();
            await sqlConnection.CreateTableAsync<DatabaseGalleryContent>();

            await sqlConnection.DeleteAllAsync<DatabaseGalleryContent>();
        }

        public async Task<List<NotificationContent>> GetNotificationContentsByIDs(string notificationIDs, string languageCode)
        {
            throw new NotImplementedException();
        }

        public async Task<List<NotificationContent>> GetNotificationContentsByDate(DateTime sinceDate, string languageCode)
        {
            // sinceDate and languageCode are ignored; every stored row is returned.
            return await GetListItems<NotificationContent>();
        }

        public async Task<List<TimelineEntry>> GetTimeline(string languageCode)
        {
            // languageCode is ignored; every stored row is returned.
            return await GetListItems<TimelineEntry>();
        }

        public async Task SignOff(bool singleSession)
        {
            throw new NotImplementedException();
        }

        public async Task<List<TextNotification>> GetTextNotifications(string languageCode)
        {
            // languageCode is ignored; every stored row is returned.
            return await GetListItems<TextNotification>();
        }

        public Task<long> InsertGuestbookEntry(LanguageContent<GuestbookEntry> guestbookEntry)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetSingleSignOnTicket()
        {
            throw new NotImplementedException();
        }
    }
}
