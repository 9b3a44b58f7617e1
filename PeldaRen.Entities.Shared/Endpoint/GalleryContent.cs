using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    /// <summary>
    /// ContentType is a raw int so unknown values still deserialize; keep it aligned with the
    /// ContentType enum numbers.
    /// </summary>
    public class GalleryContent
    {
        [DataMember(Name = "f")]
        [JsonProperty(PropertyName = "f")]
        public long FileID { get; set; }

        [DataMember(Name = "c")]
        [JsonProperty(PropertyName = "c")]
        public string Caption { get; set; }

        // The inactive system uses untyped values. Enums must be equivalently added here
        [DataMember(Name = "t")]
        [JsonProperty(PropertyName = "t")]
        public int ContentType { get; set; }
    }
}
