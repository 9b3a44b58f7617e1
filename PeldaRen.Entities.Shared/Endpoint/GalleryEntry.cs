/*
 * Links a file to one gallery through the gallery's ID, name and type number, together with a
 * caption.
 */
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    public class GalleryEntry
    {
        [JsonProperty("i")]
        public long GalleryID { get; set; }

        [JsonProperty("n")]
        public string GalleryName { get; set; }

        [JsonProperty("c")]
        public string Caption { get; set; }

        [JsonProperty("t")]
        public long GalleryTypeID { get; set; }
    }
}
