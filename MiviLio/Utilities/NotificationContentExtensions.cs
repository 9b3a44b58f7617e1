/*
 * Turns a received notification into a local object. It reads the notification's numeric type and
 * deserializes its JSON data with Newtonsoft.Json into the matching entry class. File
 * notifications go one step further, since the file entry is reduced to a gallery item. Unknown or
 * unlisted types yield null.
 */
using PeldaRen.Entities.Shared.Endpoint;
using Newtonsoft.Json;
using System.Linq;

namespace MiviLio.Utilities
{
    public static class NotificationContentExtensions
    {
        public static object ToLocalObject(this NotificationContent notificationContent)
        {
            var content = notificationContent.Data;
            // The type is a long, so each enum member is cast to match it, and a value not listed
            // falls to the default branch.
            switch (notificationContent.NotificationType)
            {
                case (long)NotificationTypes.File:
                    var fileEntry = JsonConvert.DeserializeObject<FileEntry>(content);
                    return GetGalleryContentFromFile(fileEntry);
                case (long)NotificationTypes.Timeline:
                    return JsonConvert.DeserializeObject<TimelineEntry>(content);
                case (long)NotificationTypes.Guestbook:
                    return JsonConvert.DeserializeObject<GuestbookEntry>(content);
                case (long)NotificationTypes.TextMessage:
                    return JsonConvert.DeserializeObject<TextNotification>(content);
                case (long)NotificationTypes.Unknown:
                    return default;
                default:
                    return default;
            }
        }

        private static GalleryContent GetGalleryContentFromFile(FileEntry fileEntry)
        {
            if (fileEntry == null) return default;
            string caption = string.Empty;
            if (fileEntry.GalleryEntries != null)
                caption = fileEntry.GalleryEntries.FirstOrDefault(ge => !string.IsNullOrWhiteSpace(ge.Caption))?.Caption ?? string.Empty;
            return new GalleryContent() { FileID = fileEntry.ID, Caption = caption, ContentType = (int)fileEntry.ContentTypeID };
        }
    }
}
