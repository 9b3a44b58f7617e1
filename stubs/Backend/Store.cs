// Stand-in for the MiviLio server's data layer: everything in memory, loaded from seed.json; sessions also in a file, so they outlive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;

namespace MiviLio.Backend
{
    public class Store
    {
        public const string TokenPrefix = "gat.";

        /// <summary>Root of this server, e.g. "http://127.0.0.1:5000/".</summary>
        public string Site { get; set; } = "http://127.0.0.1/";

        public List<UserData> Users { get; }
        public Dictionary<string, Session> Sessions { get; } = new Dictionary<string, Session>();
        public Dictionary<string, Session> Tickets { get; } = new Dictionary<string, Session>();
        public List<Language> Languages { get; }
        public List<GalleryType> GalleryTypes { get; }
        public List<GalleryData> Galleries { get; }
        public List<FileData> Files { get; }
        public List<TimelineData> Timeline { get; }
        public List<TextData> TextNotifications { get; }
        public List<GuestbookEntry> Guestbook { get; }
        public List<ActivityData> Activities { get; }
        public List<PlaceData> Places { get; }
        public Dictionary<long, DateTime> ChangeDates { get; } = new Dictionary<long, DateTime>();

        public static Store Load(string path)
        {
            return new Store(JsonConvert.DeserializeObject<SeedData>(File.ReadAllText(path)));
        }

        public Store(SeedData seed)
        {
            var today = DateTime.Today;
            Users = seed.Users;
            Languages = seed.Languages.Select(l => new Language { Code = l.Key, Name = l.Value }).ToList();
            GalleryTypes = seed.GalleryTypes.Select(t => new GalleryType { ID = t.Key, Name = t.Value }).ToList();
            Galleries = seed.Galleries;
            Files = seed.Files;
            foreach (var f in Files)
            {
                f.Date = today.AddDays(f.Days);
                f.Public = true;
                var picture = Media.Picture(f.Width, f.Height, f.Color);
                if (f.Type == ContentType.Video)
                {
                    f.Bytes = Media.Video(f.ID, f.Width, f.Height, f.Seconds);
                    f.Poster = picture;
                    f.MimeType = Constants.ContentTypes.Mp4;
                    f.FileName = $"video{f.ID}.mp4";
                }
                else
                {
                    f.Bytes = picture;
                    f.MimeType = Constants.ContentTypes.Jpeg;
                    f.FileName = $"image{f.ID}.jpg";
                }
                f.Hash = HashUtility.GenerateHash(f.Bytes);
            }
            Timeline = seed.Timeline;
            TextNotifications = seed.TextNotifications;
            Guestbook = seed.Guestbook.Select(g => new GuestbookEntry { ID = g.ID, Name = g.Name, Message = g.Message, Date = today.AddDays(g.Days) }).ToList();
            Activities = seed.Notifications;
            Activities.ForEach(a => a.Timestamp = today.AddDays(a.Days));
            Places = seed.Places;
            var now = DateTime.Now;
            foreach (ChangeTrackingType type in Enum.GetValues(typeof(ChangeTrackingType)))
            {
                ChangeDates[(long)type] = now;
            }
            foreach (var kept in ReadSessions())
            {
                var user = Users.FirstOrDefault(u => u.ID == kept.Value.user);
                if (user != null)
                    Sessions[kept.Key] = new Session { Token = kept.Key, User = user, Expires = kept.Value.expires };
            }
        }

        /// <summary>The text in the language asked for, else English, else any.</summary>
        internal static string L(Dictionary<string, string> texts, string languageCode)
        {
            if (texts == null || texts.Count == 0)
                return string.Empty;
            if (languageCode != null && texts.TryGetValue(languageCode, out var text))
                return text;
            return texts.TryGetValue("en", out text) ? text : texts.Values.First();
        }

        /// <summary>Moves the change dates of the given types to now (always forward).</summary>
        private void Touch(params ChangeTrackingType[] types)
        {
            var now = DateTime.Now;
            foreach (var type in types)
            {
                var old = ChangeDates[(long)type];
                ChangeDates[(long)type] = now > old ? now : old.AddMilliseconds(1);
            }
        }

        #region sessions

        /// <summary>Sessions outlive the server's process, as in the real server's database: token, user ID and expiry.</summary>
        private static string SessionsFile => Path.Combine(Path.GetTempPath(), "mivilio-backend-sessions.json");

        /// <summary>The unexpired sessions in the file.</summary>
        private static Dictionary<string, (long user, DateTime expires)> ReadSessions()
        {
            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, (long user, DateTime expires)>>(File.ReadAllText(SessionsFile))
                    .Where(k => k.Value.expires > DateTime.Now).ToDictionary(k => k.Key, k => k.Value);
            }
            catch (Exception exception) when (exception is IOException || exception is JsonException)
            {
                return new Dictionary<string, (long, DateTime)>();
            }
        }

        /// <summary>Adds this run's sessions to the file and drops the ended ones (written whole, then renamed).</summary>
        private void KeepSessions(params string[] ended)
        {
            var kept = ReadSessions();
            foreach (var token in ended)
                kept.Remove(token);
            foreach (var session in Sessions.Values)
                kept[session.Token] = (session.User.ID, session.Expires);
            var written = SessionsFile + "." + Guid.NewGuid().ToString("N");
            File.WriteAllText(written, JsonConvert.SerializeObject(kept));
            File.Move(written, SessionsFile, true);
        }

        public (bool ok, string error, AuthenticationResult result) Authenticate(AuthenticationRequest request)
        {
            lock (this)
            {
                string email = null;
                var token = request?.OAuthToken;
                if (token != null && token.StartsWith(TokenPrefix))
                {
                    try
                    {
                        var b64 = token.Substring(TokenPrefix.Length).Replace('-', '+').Replace('_', '/');
                        email = Encoding.UTF8.GetString(Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=')));
                    }
                    catch (FormatException)
                    {
                    }
                }
                if (email == null)
                    return Fail("The sign-in token is not valid.");
                var user = Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                    return Fail($"The account {email} is not registered.");
                if (string.IsNullOrEmpty(request.AppPassword) || request.AppPassword != user.AppPassword)
                    return Fail("The application password is wrong.");

                var session = new Session { Token = Guid.NewGuid().ToString("N"), User = user, Expires = DateTime.Now.AddDays(30), Request = request };
                Sessions[session.Token] = session;
                KeepSessions();
                return (true, null, new AuthenticationResult
                {
                    Success = true,
                    EmailVerified = true,
                    Sub = user.ID.ToString(),
                    HD = user.Email.Substring(user.Email.IndexOf('@') + 1),
                    User = new User
                    {
                        ID = user.ID,
                        Token = session.Token,
                        TokenLifetime = session.Expires,
                        Roles = user.Roles ?? new string[0],
                        Name = user.Name,
                        GivenName = user.GivenName,
                        SurName = user.SurName,
                        Picture = user.Picture,
                        Email = user.Email
                    }
                });
            }

            (bool, string, AuthenticationResult) Fail(string error) => (false, error, new AuthenticationResult { Success = false, Exception = error });
        }

        public Session FindSession(string token)
        {
            lock (this)
            {
                if (token == null || !Sessions.TryGetValue(token, out var session))
                    return null;
                if (session.Expires < DateTime.Now)
                {
                    Sessions.Remove(token);
                    return null;
                }
                return session;
            }
        }

        /// <summary>Ends this session, or every session of its user when not singleSession.</summary>
        public void SignOff(Session session, bool singleSession)
        {
            lock (this)
            {
                var ended = Sessions.Values.Where(s => s == session || (!singleSession && s.User == session.User)).Select(s => s.Token).ToArray();
                foreach (var token in ended)
                {
                    Sessions.Remove(token);
                }
                KeepSessions(ended);
            }
        }

        public string IssueTicket(Session session)
        {
            lock (this)
            {
                var ticket = Guid.NewGuid().ToString("N");
                Tickets[ticket] = session;
                return ticket;
            }
        }

        #endregion

        #region lists

        public Dictionary<long, DateTime> GetChangeTrackingList()
        {
            lock (this) return new Dictionary<long, DateTime>(ChangeDates);
        }

        public List<GuestbookEntry> GetGuestbookEntries()
        {
            lock (this) return Guestbook.OrderByDescending(g => g.Date).ToList();
        }

        public List<Gallery> GetGalleries(string languageCode)
        {
            lock (this)
                return Galleries.OrderBy(g => g.SortIndex).Select(g => new Gallery
                {
                    ID = g.ID, Name = L(g.Name, languageCode), AutoPropagation = g.AutoPropagation, GalleryType = g.Type, SortIndex = g.SortIndex
                }).ToList();
        }

        public List<GalleryContent> GetGalleryContents(long galleryID, string languageCode)
        {
            lock (this)
                return Files.Where(f => f.Galleries.Any(g => g.Gallery == galleryID)).OrderByDescending(f => f.Date)
                    .Select(f => new GalleryContent
                    {
                        FileID = f.ID, ContentType = (int)f.Type, Caption = L(f.Galleries.First(g => g.Gallery == galleryID).Caption, languageCode)
                    }).ToList();
        }

        public List<TimelineEntry> GetTimeline(string languageCode)
        {
            lock (this) return Timeline.Select(t => ToEntry(t, languageCode)).ToList();
        }

        public List<TextNotification> GetTextNotifications(string languageCode)
        {
            lock (this) return TextNotifications.Select(t => ToNotification(t, languageCode)).ToList();
        }

        public List<NotificationContent> GetNotificationContents(Func<ActivityData, bool> filter, string languageCode)
        {
            lock (this)
                return Activities.Where(filter).OrderByDescending(a => a.Timestamp)
                    .Select(a => ToContent(a, languageCode)).ToList();
        }

        /// <summary>True when no stored file has this content hash.</summary>
        public bool IsUnique(string contentHash)
        {
            lock (this) return !Files.Any(f => string.Equals(f.Hash, contentHash, StringComparison.OrdinalIgnoreCase));
        }

        public FileData FindFile(long id)
        {
            lock (this) return Files.FirstOrDefault(f => f.ID == id);
        }

        private TimelineEntry ToEntry(TimelineData t, string languageCode)
        {
            var file = t.File == null ? null : Files.FirstOrDefault(f => f.ID == t.File);
            return new TimelineEntry
            {
                ID = t.ID, Title = L(t.Title, languageCode), Text = L(t.Text, languageCode), EntryDatetime = DateTime.Today.AddDays(t.Days),
                FileID = file?.ID, FileContentTypeID = (long?)file?.Type, BulletClass = t.Bullet, BulletIcon = t.Icon
            };
        }

        private TextNotification ToNotification(TextData t, string languageCode)
        {
            return new TextNotification(t.ID, DateTime.Today.AddDays(t.Days), L(t.Title, languageCode), L(t.Body, languageCode), t.Url?.Replace("{site}", Site));
        }

        private FileEntry ToFileEntry(FileData f, string languageCode)
        {
            var entry = new FileEntry { ID = f.ID, ContentTypeID = (long)f.Type };
            foreach (var r in f.Galleries)
            {
                var g = Galleries.FirstOrDefault(x => x.ID == r.Gallery);
                if (g != null)
                    entry.GalleryEntries.Add(new GalleryEntry { GalleryID = g.ID, GalleryName = L(g.Name, languageCode), Caption = L(r.Caption, languageCode), GalleryTypeID = g.Type });
            }
            return entry;
        }

        /// <summary>The activity with its item as Data; "null" when the item is gone (the app drops such contents).</summary>
        private NotificationContent ToContent(ActivityData a, string languageCode)
        {
            object data = null;
            switch (a.Type)
            {
                case NotificationTypes.File:
                    var file = Files.FirstOrDefault(f => f.ID == a.Ref);
                    data = file == null ? null : ToFileEntry(file, languageCode);
                    break;
                case NotificationTypes.Timeline:
                    var entry = Timeline.FirstOrDefault(t => t.ID == a.Ref);
                    data = entry == null ? null : ToEntry(entry, languageCode);
                    break;
                case NotificationTypes.Guestbook:
                    data = Guestbook.FirstOrDefault(g => g.ID == a.Ref);
                    break;
                case NotificationTypes.TextMessage:
                    var text = TextNotifications.FirstOrDefault(t => t.ID == a.Ref);
                    data = text == null ? null : ToNotification(text, languageCode);
                    break;
            }
            return new NotificationContent { ID = a.ID, NotificationType = (long)a.Type, Data = JsonConvert.SerializeObject(data), User = a.User, Timestamp = a.Timestamp };
        }

        #endregion

        #region storing

        private void RecordActivity(NotificationTypes type, long reference, string user, DateTime timestamp, string language = null)
        {
            Activities.Add(new ActivityData { ID = Activities.Select(a => a.ID).DefaultIfEmpty().Max() + 1, Type = type, Ref = reference, User = user, Timestamp = timestamp, Language = language });
        }

        public long InsertGuestbookEntry(GuestbookEntry entry, Session session, string languageCode = null)
        {
            lock (this)
            {
                var stored = new GuestbookEntry { ID = Guestbook.Select(g => g.ID).DefaultIfEmpty().Max() + 1, Name = entry.Name.Trim(), Message = entry.Message.Trim(), Date = DateTime.Now };
                Guestbook.Add(stored);
                RecordActivity(NotificationTypes.Guestbook, stored.ID, session.User.Name, stored.Date, languageCode);
                Touch(ChangeTrackingType.Guestbook, ChangeTrackingType.Notifications);
                return stored.ID;
            }
        }

        /// <summary>Stores a file in the given (existing) galleries; null when its hash is known.</summary>
        public FileData AddFile(Upload upload, ContentType type, string mimeType, byte[] bytes, byte[] poster, Session session)
        {
            lock (this)
            {
                var hash = string.IsNullOrEmpty(upload.Sha512Hash) ? HashUtility.GenerateHash(bytes) : upload.Sha512Hash;
                if (!IsUnique(hash))
                    return null;
                var file = new FileData
                {
                    ID = Files.Select(f => f.ID).DefaultIfEmpty().Max() + 1, Type = type, Date = DateTime.Now, FileName = Path.GetFileName(upload.FileName ?? string.Empty),
                    MimeType = mimeType, Hash = hash, Bytes = bytes, Poster = poster, Metadata = upload.Metadata, Public = upload.Public,
                    Galleries = (upload.Galleries ?? new List<long>()).Distinct().Where(id => Galleries.Any(g => g.ID == id)).Select(id => new GalleryRef { Gallery = id }).ToList()
                };
                Files.Add(file);
                RecordActivity(NotificationTypes.File, file.ID, session.User.Name, file.Date);
                Touch(ChangeTrackingType.Files, ChangeTrackingType.Notifications);
                return file;
            }
        }

        #endregion

        /// <summary>The seeded place nearest to the point (great-circle distance).</summary>
        public PlaceData NearestPlace(double lat, double lon)
        {
            double Rad(double d) => d * Math.PI / 180;
            double Distance(PlaceData p)
            {
                var a = Math.Pow(Math.Sin(Rad(p.Lat - lat) / 2), 2) + Math.Cos(Rad(lat)) * Math.Cos(Rad(p.Lat)) * Math.Pow(Math.Sin(Rad(p.Lon - lon) / 2), 2);
                return Math.Asin(Math.Min(1, Math.Sqrt(a)));
            }
            return Places.OrderBy(Distance).FirstOrDefault();
        }
    }
}
