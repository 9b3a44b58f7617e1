// Stand-in for the MiviLio server's records: the shapes of seed.json and of what the server keeps.
// Dates in the seed are day offsets from today (fractions give the time of day).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;

namespace MiviLio.Backend
{
    public class SeedData
    {
        public List<UserData> Users { get; set; }
        public Dictionary<string, string> Languages { get; set; }
        public Dictionary<long, string> GalleryTypes { get; set; }
        public List<GalleryData> Galleries { get; set; }
        public List<FileData> Files { get; set; }
        public List<TimelineData> Timeline { get; set; }
        public List<TextData> TextNotifications { get; set; }
        public List<GuestbookData> Guestbook { get; set; }
        public List<ActivityData> Notifications { get; set; }
        public List<PlaceData> Places { get; set; }
    }

    public class UserData
    {
        public long ID { get; set; }
        public string Email { get; set; }
        public string AppPassword { get; set; }
        public string Name { get; set; }
        public string GivenName { get; set; }
        public string SurName { get; set; }
        public string Picture { get; set; }
        public string[] Roles { get; set; }
    }

    public class Session
    {
        public string Token { get; set; }
        public UserData User { get; set; }
        public DateTime Expires { get; set; }
        public AuthenticationRequest Request { get; set; }
    }

    public class GalleryData
    {
        public long ID { get; set; }
        public long Type { get; set; }
        public bool AutoPropagation { get; set; }
        public long SortIndex { get; set; }
        public Dictionary<string, string> Name { get; set; }
    }

    public class GalleryRef
    {
        public long Gallery { get; set; }
        public Dictionary<string, string> Caption { get; set; }
    }

    /// <summary>A file: seeded ones are drawn at start from Width, Height and Color.</summary>
    public class FileData
    {
        public long ID { get; set; }
        public ContentType Type { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Color { get; set; }
        /// <summary>A video's length.</summary>
        public int Seconds { get; set; }
        public double Days { get; set; }
        public List<GalleryRef> Galleries { get; set; } = new List<GalleryRef>();

        [JsonIgnore] public DateTime Date { get; set; }
        [JsonIgnore] public string FileName { get; set; }
        [JsonIgnore] public string MimeType { get; set; }
        [JsonIgnore] public string Hash { get; set; }
        [JsonIgnore] public byte[] Bytes { get; set; }
        /// <summary>Still image standing for a video (its thumbnail source).</summary>
        [JsonIgnore] public byte[] Poster { get; set; }
        [JsonIgnore] public Metadata Metadata { get; set; }
        [JsonIgnore] public bool Public { get; set; }
    }

    public class TimelineData
    {
        public long ID { get; set; }
        public double Days { get; set; }
        public Dictionary<string, string> Title { get; set; }
        public Dictionary<string, string> Text { get; set; }
        public long? File { get; set; }
        public string Bullet { get; set; }
        public string Icon { get; set; }
    }

    public class TextData
    {
        public long ID { get; set; }
        public double Days { get; set; }
        public Dictionary<string, string> Title { get; set; }
        public Dictionary<string, string> Body { get; set; }
        /// <summary>"{site}" is replaced with the server's root.</summary>
        public string Url { get; set; }
    }

    public class GuestbookData
    {
        public long ID { get; set; }
        public double Days { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
    }

    /// <summary>An activity (NotificationContent): Ref is the ID of the file, entry or message.</summary>
    public class ActivityData
    {
        public long ID { get; set; }
        public NotificationTypes Type { get; set; }
        public long Ref { get; set; }
        public string User { get; set; }
        public double Days { get; set; }
        [JsonIgnore] public DateTime Timestamp { get; set; }
        /// <summary>The language the user wrote in, as the app sent it.</summary>
        [JsonIgnore] public string Language { get; set; }
    }

    public class PlaceData
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public Dictionary<string, string> DisplayName { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
    }
}
