/*
 * Maps one notification record, type number, data, user and timestamp, to the SQLite table
 * "NotificationContent" and to one-letter JSON keys.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    [Table("NotificationContent")]
    public class NotificationContent
    {
        /// <summary>
        /// SQLite and Json.NET use this parameterless constructor to create instances before they
        /// set properties.
        /// </summary>
        public NotificationContent() { }

        [JsonProperty("i")]
        [PrimaryKey]
        public long ID { get; set; }
        [JsonProperty("t")]
        public long NotificationType { get; set; }
        [JsonProperty("d")]
        public string Data { get; set; }
        [JsonProperty("u")]
        public string User { get; set; }
        [JsonProperty("s")]
        public DateTime Timestamp { get; set; }
    }
}
