/*
 * Maps a text notification to the SQLite table "TextNotification" and to one-letter JSON keys. Its
 * constructors build one in code, either with or without a Url.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    [Table("TextNotification")]
    public class TextNotification
    {
        /// <summary>
        /// SQLite and Json.NET use this empty constructor to create objects before they fill the
        /// properties.
        /// </summary>
        public TextNotification()
        {
        }

        /// <summary>
        /// Passes everything on to the full constructor with a null Url, so the Url property stays
        /// null.
        /// </summary>
        public TextNotification(long id, DateTime timestamp, string title, string body) : this(id, timestamp, title, body, null)
        {
        }

        public TextNotification(long id, DateTime timestamp, string title, string body, string url)
        {
            ID = id;
            Timestamp = timestamp;
            Title = title;
            Body = body;
            Url = url;
        }
        [PrimaryKey]
        [JsonProperty("i")]
        public long ID { get; set; }
        [JsonProperty("t")]
        public string Title { get; set; }
        [JsonProperty("b")]
        public string Body { get; set; }
        [JsonProperty("u")]
        public string Url { get; set; }
        [JsonProperty("s")]
        public DateTime Timestamp { get; set; }
    }
}
