/*
 * Gives a file's content-type number and the gallery entries it has, under keys i, t and g.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    public class FileEntry
    {
        [JsonProperty("i")]
        public long ID { get; set; }

        [JsonProperty("t")]
        public long ContentTypeID { get; set; }

        /// <summary>
        /// Starts empty, so a file read without "g" gets an empty list rather than null.
        /// </summary>
        [JsonProperty("g")]
        public List<GalleryEntry> GalleryEntries { get; set; } = new List<GalleryEntry>();
    }
}
