/*
 * Maps a gallery type, an ID and a name, to the SQLite table "GalleryType"; ID is the primary key,
 * so IDs must be distinct.
 */
using SQLite;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [Table("GalleryType")]
    public class GalleryType
    {
        [PrimaryKey]
        [DataMember(Name = "i")]
        [JsonProperty(PropertyName = "i")]
        public long ID { get; set; }

        [DataMember(Name = "n")]
        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }
    }
}
