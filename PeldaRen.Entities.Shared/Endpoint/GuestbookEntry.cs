/*
 * Maps a guestbook entry, name, message and date, to the SQLite table "GuestbookEntry" and to
 * one-letter JSON keys.
 */
using SQLite;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [Table("GuestbookEntry")]
    public class GuestbookEntry
    {
        /// <summary>
        /// Primary key, so two entries with the same ID cannot both be stored; a plain insert of a
        /// repeated ID fails.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "i")]
        [JsonProperty(PropertyName = "i")]
        public long ID { get; set; }

        [DataMember(Name = "n")]
        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }

        [DataMember(Name = "m")]
        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }

        [DataMember(Name = "d")]
        [JsonProperty(PropertyName = "d")]
        public DateTime Date { get; set; }
    }
}
