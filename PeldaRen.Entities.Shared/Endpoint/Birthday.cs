/*
 * Maps birth data to the SQLite table "Birthday" and to one-letter JSON keys; Size and Weight are
 * long integers, so fractional values cannot be held.
 */
using SQLite;
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [Table("Birthday")]
    public class Birthday
    {
        [DataMember(Name = "p")]
        [JsonProperty(PropertyName = "p")]
        public string Place { get; set; }

        [DataMember(Name = "d")]
        [JsonProperty(PropertyName = "d")]
        public DateTime DateOfBirth { get; set; }

        [DataMember(Name = "s")]
        [JsonProperty(PropertyName = "s")]
        public long Size { get; set; }

        [DataMember(Name = "w")]
        [JsonProperty(PropertyName = "w")]
        public long Weight { get; set; }
    }
}
