/*
 * Maps a gallery to the SQLite table "Gallery" and to one-letter JSON keys, with its type and sort
 * position stored as long numbers.
 */
using SQLite;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [Table("Gallery")]
    public class Gallery
    {
        /// <summary>
        /// As primary key, each row needs a distinct ID; a plain insert of an ID already stored
        /// fails with a constraint error.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "i")]
        [JsonProperty(PropertyName = "i")]
        public long ID { get; set; }

        [DataMember(Name = "n")]
        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }

        [DataMember(Name = "a")]
        [JsonProperty(PropertyName = "a")]
        public bool AutoPropagation { get; set; }

        [DataMember(Name = "t")]
        [JsonProperty(PropertyName = "t")]
        public long GalleryType { get; set; }

        [DataMember(Name = "s")]
        [JsonProperty(PropertyName = "s")]
        public long SortIndex { get; set; }
    }
}
