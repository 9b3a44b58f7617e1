// Stand-in for the MiviLio server's web API ({site}api/Endpoint/{Method}) and for Nominatim's /reverse/.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using PeldaRen.Entities.Shared;
using PeldaRen.Entities.Shared.Endpoint;
using PeldaRen.Utilities.Shared;

namespace MiviLio.Backend
{
    public static class Endpoints
    {
        private static IResult Json(object value, int status = 200)
        {
            return Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);
        }

        /// <summary>An error body shaped like the server's exceptions (ServiceExceptionContainer).</summary>
        private static IResult Error(int status, string exceptionType, string message)
        {
            return Json(new { Message = "An error has occurred.", ExceptionMessage = message, ExceptionType = exceptionType, StackTrace = (string)null }, status);
        }

        private static string Query(HttpContext context, string name) => context.Request.Query[name].FirstOrDefault();

        private static Session SessionOf(HttpContext context) => (Session)context.Items[nameof(Session)];

        private static async Task<T> ReadJson<T>(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
                }
                catch (JsonException)
                {
                    return default;
                }
            }
        }

        public static void Map(WebApplication app, Store store)
        {
            app.MapPost("/api/Endpoint/Authenticate", async (HttpContext c) =>
            {
                var (ok, error, result) = store.Authenticate(await ReadJson<AuthenticationRequest>(c.Request));
                return Json(result, ok ? 200 : 401);
            });

            app.MapGet("/reverse", (HttpContext c) => Reverse(c, store));

            // Every other call needs a live session: "Authorization: Bearer {token}".
            var api = app.MapGroup("/api/Endpoint").AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.FirstOrDefault() ?? string.Empty;
                var session = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? store.FindSession(header.Substring(7).Trim()) : null;
                if (session == null)
                    return Results.Unauthorized();
                context.HttpContext.Items[nameof(Session)] = session;
                return await next(context);
            });

            api.MapGet("GetChangeTrackingList", () => Json(store.GetChangeTrackingList()));
            api.MapGet("GetLanguages", () => Json(store.Languages));
            api.MapGet("GetGalleryTypes", () => Json(store.GalleryTypes));
            api.MapGet("GetGuestbookEntries", () => Json(store.GetGuestbookEntries()));
            api.MapGet("GetGalleries", (HttpContext c) => Json(store.GetGalleries(Query(c, "languageCode"))));
            api.MapGet("GetTimeline", (HttpContext c) => Json(store.GetTimeline(Query(c, "languageCode"))));
            api.MapGet("GetTextNotifications", (HttpContext c) => Json(store.GetTextNotifications(Query(c, "languageCode"))));
            api.MapGet("GetGalleryContents", (HttpContext c) =>
                long.TryParse(Query(c, "galleryID"), out var galleryID)
                    ? Json(store.GetGalleryContents(galleryID, Query(c, "languageCode")))
                    : Error(400, "System.ArgumentException", "galleryID is missing."));
            api.MapGet("GetNotificationContentsByIDs", (HttpContext c) =>
            {
                var ids = (Query(c, "notificationIDs") ?? string.Empty).Split(new[] { ',', ';', ' ', '|' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => long.TryParse(s, out var id) ? id : -1).ToHashSet();
                return Json(store.GetNotificationContents(a => ids.Contains(a.ID), Query(c, "languageCode")));
            });
            api.MapGet("GetNotificationContentsByDate", (HttpContext c) =>
                DateTime.TryParse(Query(c, "sinceDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var since)
                    ? Json(store.GetNotificationContents(a => a.Timestamp >= since, Query(c, "languageCode")))
                    : Error(400, "System.ArgumentException", "sinceDate is missing."));
            api.MapGet("GetUniqueState", (HttpContext c) =>
                string.IsNullOrEmpty(Query(c, "contentHash"))
                    ? Error(400, "System.ArgumentException", "contentHash is missing.")
                    : Json(store.IsUnique(Query(c, "contentHash"))));
            api.MapGet("SignOff", (HttpContext c) =>
            {
                store.SignOff(SessionOf(c), !bool.TryParse(Query(c, "singleSession"), out var single) || single);
                return Json(true);
            });
            api.MapGet("GetSingleSignOnTicket", (HttpContext c) => Json(store.IssueTicket(SessionOf(c))));

            api.MapPost("InsertGuestbookEntry", async (HttpContext c) =>
            {
                var content = await ReadJson<LanguageContent<GuestbookEntry>>(c.Request);
                var entry = content?.Content;
                if (string.IsNullOrWhiteSpace(entry?.Name) || (entry.Message ?? string.Empty).Trim().Length < 3)
                    return Error(400, "System.ArgumentException", "A guestbook entry needs a name and a message of at least 3 characters.");
                return Json(store.InsertGuestbookEntry(entry, SessionOf(c), content.LanguageCode));
            });

            api.MapPost("Upload", (Func<HttpContext, Task<IResult>>)(c => Upload(c, store)));

            api.MapGet("Thumbnail/{id:long}", (long id) =>
            {
                var file = store.FindFile(id);
                var source = file?.Poster ?? file?.Bytes;
                var thumbnail = source == null ? null : Media.Scale(source, Constants.Image.ThumbnailSize, Constants.Image.ThumbnailQuality, false);
                return thumbnail == null ? Results.NotFound() : Results.File(thumbnail, Constants.ContentTypes.Jpeg);
            });
            api.MapGet("Image/{id:long}", (long id) =>
            {
                var file = store.FindFile(id);
                return file == null || file.Type != ContentType.Image ? Results.NotFound() : Results.File(file.Bytes, file.MimeType);
            });
            api.MapGet("Video/{id:long}", (long id) =>
            {
                var file = store.FindFile(id);
                return file == null || file.Type != ContentType.Video ? Results.NotFound() : Results.File(file.Bytes, Constants.ContentTypes.Mp4, enableRangeProcessing: true);
            });
        }

        /// <summary>Multipart "Content" (the file) and "Information" (Upload as JSON); answers the new file ID.</summary>
        private static async Task<IResult> Upload(HttpContext c, Store store)
        {
            var session = SessionOf(c);
            if (!session.User.Roles.Contains(Constants.Authorization.Roles.Admin))
                return Error(403, "System.UnauthorizedAccessException", "Only administrators may upload files.");
            if (!c.Request.HasFormContentType)
                return Error(400, "System.ArgumentException", "A multipart form is expected.");

            var form = await c.Request.ReadFormAsync();
            var content = form.Files[Constants.Upload.Content];
            Upload upload = null;
            try
            {
                upload = JsonConvert.DeserializeObject<Upload>(form[Constants.Upload.Information].FirstOrDefault() ?? string.Empty);
            }
            catch (JsonException)
            {
            }
            if (content == null || content.Length == 0 || upload == null)
                return Error(400, "System.ArgumentException", "Content and Information are expected.");

            byte[] bytes;
            using (var memory = new MemoryStream())
            {
                await content.CopyToAsync(memory);
                bytes = memory.ToArray();
            }

            var mimeType = upload.ContentTypeString ?? content.ContentType ?? string.Empty;
            var type = ContentTypeUtility.GetContentType(mimeType);
            if (type == ContentType.Unknown)
            {
                type = ContentTypeUtility.GetContentTypeByExtension(upload.FileName ?? content.FileName);
                mimeType = type == ContentType.Video ? Constants.ContentTypes.Mp4 : Constants.ContentTypes.Jpeg;
            }
            if (type == ContentType.Unknown)
                return Error(415, "System.NotSupportedException", $"The content type '{upload.ContentTypeString}' is not supported.");

            byte[] poster = null;
            if (type == ContentType.Video)
            {
                poster = Media.Picture(640, 360, "#" + HashUtility.GenerateHash(bytes).Substring(0, 6));
            }
            else if (upload.Resize)
            {
                var resized = Media.Scale(bytes, Constants.Image.ImageSize, Constants.Image.ImageQuality, true);
                if (resized == null)
                    return Error(400, "System.ArgumentException", "The content is no readable image.");
                if (resized != bytes)
                    mimeType = Constants.ContentTypes.Jpeg;
                bytes = resized;
            }

            var file = store.AddFile(upload, type, mimeType.ToLowerInvariant(), bytes, poster, session);
            if (file == null)
                return NotUnique(upload);
            var galleries = file.Galleries.Select(g => Store.L(store.Galleries.First(x => x.ID == g.Gallery).Name, "en"));
            Console.WriteLine($"stored file {file.ID}: {file.MimeType} {Media.Dimensions(bytes, type) ?? "?x?"}, {bytes.Length} bytes, galleries {string.Join(", ", galleries)}");
            return Results.Text(file.ID.ToString(CultureInfo.InvariantCulture));
        }

        private static IResult NotUnique(Upload upload)
        {
            return Error(409, "PeldaRen.Entities.FileNotUniqueException", $"The file {Path.GetFileName(upload.FileName ?? string.Empty)} exists already.");
        }

        /// <summary>Nominatim's reverse lookup (jsonv2): the nearest seeded place.</summary>
        private static IResult Reverse(HttpContext c, Store store)
        {
            if (string.IsNullOrWhiteSpace(c.Request.Headers.UserAgent.FirstOrDefault()))
                return Json(new { error = "A User-Agent header is required." }, 403);
            // Without a format parameter the stub falls back to xml and then refuses it with 400,
            // unlike Nominatim, which answers in xml by default. Nominatim also serves geojson and
            // geocodejson, which get 400 here.
            var format = Query(c, Constants.Nominatim.Parameter.Format) ?? "xml";
            if (format != Constants.Nominatim.Format.Json && format != "json")
                return Json(new { error = $"Format '{format}' is not served here." }, 400);
            if (!double.TryParse(Query(c, Constants.Nominatim.Parameter.Latitude), NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(Query(c, Constants.Nominatim.Parameter.Longitude), NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                return Json(new { error = "Invalid coordinates" }, 400);

            var place = store.NearestPlace(lat, lon);
            if (place == null)
                return Json(new { error = "Unable to geocode" });
            // Only the first language's primary subtag is used, so "de-CH,en" becomes "de";
            // Nominatim instead works through the whole list in order of preference.
            var language = (Query(c, Constants.Nominatim.Parameter.Language) ?? c.Request.Headers.AcceptLanguage.FirstOrDefault() ?? "en").Split(',', ';', '-')[0].Trim();
            // The body holds only these fields. Nominatim's reverse answer also carries licence,
            // osm_type, osm_id, boundingbox and more, and its place_id is a database ID, not a
            // position in a list.
            return Json(new
            {
                place_id = store.Places.IndexOf(place) + 1,
                lat = place.Lat.ToString(CultureInfo.InvariantCulture),
                lon = place.Lon.ToString(CultureInfo.InvariantCulture),
                display_name = Store.L(place.DisplayName, language),
                address = new { city = place.City, country = place.Country, country_code = place.CountryCode }
            });
        }
    }
}
