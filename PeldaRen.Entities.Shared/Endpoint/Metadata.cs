/*
 * Holds optional capture details of a file: the time it was taken and its coordinates.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    public class Metadata
    {
        /// <summary>
        /// Each value is nullable, so a missing one deserializes as null rather than a zero date or
        /// a 0,0 location.
        /// </summary>
        [DataMember(Name = "t")]
        [JsonProperty(PropertyName = "t")]
        public DateTime? Taken { get; set; }

        [DataMember(Name = "o")]
        [JsonProperty(PropertyName = "o")]
        public double? Longitude { get; set; }

        [DataMember(Name = "a")]
        [JsonProperty(PropertyName = "a")]
        public double? Latitude { get; set; }
    }
}
