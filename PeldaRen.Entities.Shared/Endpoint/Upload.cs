/*
 * Describes a file being uploaded, all under one-letter JSON keys. It carries its hash, capture
 * metadata, name, content type as text, target gallery IDs, and the Public and Resize flags.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    public class Upload
    {
        /// <summary>
        /// Carried as a plain string; nothing here checks its length or format.
        /// </summary>
        [DataMember(Name = "s")]
        [JsonProperty(PropertyName = "s")]
        public string Sha512Hash { get; set; }

        [DataMember(Name = "m")]
        [JsonProperty(PropertyName = "m")]
        public Metadata Metadata { get; set; }

        [DataMember(Name = "f")]
        [JsonProperty(PropertyName = "f")]
        public string FileName { get; set; }

        // The inactive system uses untyped values. Enums must be equivalently added here
        [DataMember(Name = "c")]
        [JsonProperty(PropertyName = "c")]
        public string ContentTypeString { get; set; }

        /// <summary>
        /// The list may be null or empty; no gallery count is enforced here.
        /// </summary>
        [DataMember(Name = "g")]
        [JsonProperty(PropertyName = "g")]
        public List<long> Galleries { get; set; }

        [DataMember(Name = "p")]
        [JsonProperty(PropertyName = "p")]
        public bool Public { get; set; }

        [DataMember(Name = "r")]
        [JsonProperty(PropertyName = "r")]
        public bool Resize { get; set; }
    }
}
