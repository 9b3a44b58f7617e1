/*
 * Pairs any payload with a language code under the keys "l" and "c".
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    [DataContract]
    public class LanguageContent<T>
    {
        public LanguageContent(string languageCode, T content)
        {
            LanguageCode = languageCode;
            Content = content;
        }

        /// <summary>
        /// Parameterless constructor that lets Json.NET create an instance and then fill both
        /// properties.
        /// </summary>
        public LanguageContent()
        {
        }

        [JsonProperty("l")]
        [DataMember(Name = "l")]
        public string LanguageCode { get; set; }

        [JsonProperty("c")]
        [DataMember(Name = "c")]
        public T Content { get; set; }
    }
}
