/*
 * Maps a timeline entry to the SQLite table "TimelineEntry": a title, text and time, an optional
 * file and bullet styling.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    [Table("TimelineEntry")]
    public class TimelineEntry
    {
        [PrimaryKey]
        [JsonProperty("i")]
        public long ID { get; set; }
        [JsonProperty("t")]
        public string Title { get; set; }
        [JsonProperty("x")]
        public string Text { get; set; }
        [JsonProperty("d")]
        public DateTime EntryDatetime { get; set; }
        /// <summary>
        /// Nullable, so an entry can exist without a file; FileContentTypeID is nullable in the
        /// same way.
        /// </summary>
        [JsonProperty("f")]
        public long? FileID { get; set; }
        [JsonProperty("y")]
        public long? FileContentTypeID { get; set; }
        [JsonProperty("c")]
        public string BulletClass { get; set; }
        [JsonProperty("o")]
        public string BulletIcon { get; set; }
    }
}
