/*
 * Remote implementation of IService and IUploadService. Each call goes to the base address plus
 * the calling method's name, which WebServiceBase picks up through CallerMemberName, with any
 * query string appended and the JSON reply deserialized. Uploads send the file bytes and a JSON
 * description of the Upload as multipart form data inside a progress-reporting stream. Reply
 * bodies containing "Exception" are turned into typed exceptions by ServiceExceptionContainer.
 */
namespace MiviLio.Services
{
    using MiviLio.Services.Entities;
    using MiviLio.Utilities;
    using PeldaRen.Entities.Shared;
    using PeldaRen.Entities.Shared.Endpoint;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    public class WebService : WebServiceBase, IService, IUploadService
    {
        #region members

        private static readonly string Url = Constants.WebService.Address;
        #endregion

        /// <summary>
        /// Bytes sent by the two-argument Upload; they must be set before that call.
        /// </summary>
        public byte[] FileContext { get; set; }

        public override string GetBaseUrl()
        {
            return Url;
        }        

        public async Task<Dictionary<long, DateTime>> GetChangeTrackingList()
        {
            // No arguments passed on, so the request goes to the base address plus
            // "GetChangeTrackingList".
            return await GetObject<Dictionary<long, DateTime>>();
        }

        public async Task<List<GuestbookEntry>> GetGuestbookEntries()
        {
            return await GetObject<List<GuestbookEntry>>();
        }

        public async Task<List<GalleryType>> GetGalleryTypes()
        {
            return await GetObject<List<GalleryType>>();
        }

        public async Task<List<Gallery>> GetGalleries(string languageCode)
        {
            return await GetObjectWithParameters<List<Gallery>>($"?languageCode={languageCode}");
        }

        public async Task<bool> GetUniqueState(string contentHash, DateTime? optionalTimestamp)
        {
            // Left empty without a timestamp, so the query still carries optionalTimestamp with no
            // value; "s" formats as yyyy-MM-ddTHH:mm:ss.
            string optionalTimestampValue = string.Empty;

            if (optionalTimestamp.HasValue)
            {
                optionalTimestampValue = optionalTimestamp.Value.ToString("s");
            }

            return await GetObjectWithParameters<bool>($"?contentHash={contentHash}&optionalTimestamp={optionalTimestampValue}");
        }

        public async Task<List<Language>> GetLanguages()
        {
            return await GetObject<List<Language>>();
        }

        public async Task<long> Upload(Upload upload, ProgressDelegate progressDelegate)
        {
            return await Upload(upload, progressDelegate, this.FileContext);
        }

        public async Task<long> Upload(Upload upload, ProgressDelegate progressDelegate, byte[] fileContext)
        {
            // Null or empty bytes fail here, before any request is built.
            if (fileContext == null || fileContext.Length == 0)
            {
                throw new FileContextNotSetException();
            }

            using (MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent())
            {                
                var streamContent = new StreamContent(new MemoryStream(fileContext));

                // The file bytes go under "Content" with upload.FileName, the serialized
                // description under "Information".
                multipartFormDataContent.Add(streamContent, "Content", upload.FileName);
                multipartFormDataContent.Add(new StringContent(JsonConvert.SerializeObject(upload), Encoding.UTF8), "Information");                
                       
                using (var progressStream = await GetProgressiveStream(progressDelegate, multipartFormDataContent))
                {
                    // The 5 is minutes, since PostAsync uses TimeSpan.FromMinutes; the status code
                    // is ignored and only the body is checked.
                    var (statusCode, result) = await PostAsync(progressStream, 5);

                    if (ServiceExceptionContainer.IsException(result))
                    {
                        // Handle always throws, so execution reaches the conversion only for
                        // bodies without "Exception".
                        ServiceExceptionContainer.FromString(result).Handle();
                    }

                    // The body must be a number, the new ID; Convert.ToInt64 throws
                    // FormatException otherwise.
                    return Convert.ToInt64(result);
                }
            }
        }

        /// <summary>
        /// Reads the whole multipart body as a stream and wraps it with the progress callback,
        /// copying the multipart headers so the Content-Type and its part boundary travel with the
        /// posted stream.
        /// </summary>
        private static async Task<ProgressStreamContent> GetProgressiveStream(ProgressDelegate progressDelegate, MultipartFormDataContent multipartFormDataContent)
        {
            var progressStream = new ProgressStreamContent(await multipartFormDataContent
                .ReadAsStreamAsync(), 32768) { Progress = progressDelegate };

            foreach (var header in multipartFormDataContent.Headers)
            {
                progressStream.Headers.Add(header.Key, header.Value);
            }

            return progressStream;
        }

        public Task<long> Upload()
        {
            throw new NotImplementedException();
        }

        public async Task<List<GalleryContent>> GetGalleryContents(long galleryID, string languageCode)
        {
            // nameof keeps the query keys equal to the parameter names: galleryID 7 and "de" give
            // ?galleryID=7&languageCode=de.
            var methodParameters = $"?{nameof(galleryID)}={galleryID}&{nameof(languageCode)}={languageCode}";

            return await GetObjectWithParameters<List<GalleryContent>>(methodParameters);
        }

        public async Task<List<NotificationContent>> GetNotificationContentsByIDs(string notificationIDs, string languageCode)
        {
            return await GetObjectWithParameters<List<NotificationContent>>($"?notificationIDs={notificationIDs}&languageCode={languageCode}");
        }

        public async Task<List<NotificationContent>> GetNotificationContentsByDate(DateTime sinceDate, string languageCode)
        {
            return await GetObjectWithParameters<List<NotificationContent>>($"?sinceDate={sinceDate.ToString("s")}&languageCode={languageCode}");
        }

        public async Task<List<TimelineEntry>> GetTimeline(string languageCode)
        {
            return await GetObjectWithParameters<List<TimelineEntry>>($"?languageCode={languageCode}");
        }

        public async Task SignOff(bool singleSession)
        {
            // bool formats as True or False, so the query reads ?singleSession=True; the response
            // is not inspected.
            await GetWithParameters($"?{nameof(singleSession)}={singleSession}");
        }

        public async Task<List<TextNotification>> GetTextNotifications(string languageCode)
        {
            return await GetObjectWithParameters<List<TextNotification>>($"?languageCode={languageCode}");
        }

        public async Task<long> InsertGuestbookEntry(LanguageContent<GuestbookEntry> guestbookEntry)
        {
            var json = JsonConvert.SerializeObject(guestbookEntry);

            // Posted as JSON to the base address plus "InsertGuestbookEntry" with the default
            // five-minute timeout.
            var (httpStatusCode, result) = await this.PostAsync(json);

            // Status 200 returns the body as the new ID; otherwise an "Exception" body throws
            // through Handle, and any other body gives -1.
            if (httpStatusCode == HttpStatusCode.OK)
            {
                return Convert.ToInt64(result);
            }

            if (ServiceExceptionContainer.IsException(result))
            {
                ServiceExceptionContainer.FromString(result).Handle();
            }

            return -1;
        }

        public async Task<string> GetSingleSignOnTicket()
        {
            // The reply is a JSON string literal, so it is deserialized to drop the surrounding
            // quotes and unescape it.
            return JsonConvert.DeserializeObject<string>(await this.GetString());
        }
    }
}
