/*
 * Maps a language, a code and a display name, to the SQLite table "Language".
 */
using SQLite;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [Table("Language")]
    public class Language
    {
        /// <summary>
        /// Code is both primary key and unique, so two languages can never share a code.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "c")]
        [JsonProperty(PropertyName = "c")]
        [Unique]
        public string Code { get; set; }

        [DataMember(Name = "n")]
        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }
    }
}
