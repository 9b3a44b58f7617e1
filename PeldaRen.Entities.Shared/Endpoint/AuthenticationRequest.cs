/*
 * Carries a sign-in request: an OAuth token, an app password, a language code and device and
 * system details. Each value is serialized under a one-letter key. The key, not the property name,
 * is what the receiving side reads, so a property can be renamed freely, but changing a key breaks
 * the exchange.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    /// <summary>
    /// https://tools.ietf.org/html/rfc6749
    /// </summary>
    [JsonObject]
    public class AuthenticationRequest
    {
        /// <summary>
        /// Details: https://developers.google.com/identity/sign-in/web/backend-auth
        /// and https://developers.google.com/identity/sign-in/windows/backend-auth
        /// </summary>
        [DataMember(Name = "o")]
        [JsonProperty(PropertyName = "o")]
        public string OAuthToken { get; set; }

        /// <summary>
        /// Sent next to OAuthToken under key "w"; both are plain strings, and nothing here requires
        /// either to be set.
        /// </summary>
        [DataMember(Name = "w")]
        [JsonProperty(PropertyName = "w")]
        public string AppPassword { get; set; }

        [DataMember(Name = "m")]
        [JsonProperty(PropertyName = "m")]
        public string DeviceModel { get; set; }

        [DataMember(Name = "a")]
        [JsonProperty(PropertyName = "a")]
        public string DeviceManufacturer { get; set; }

        [DataMember(Name = "l")]
        [JsonProperty(PropertyName = "l")]
        public string LanguageCode { get; set; }

        // System info
        [DataMember(Name = "n")]
        [JsonProperty(PropertyName = "n")]
        public string DeviceName { get; set; }

        [DataMember(Name = "p")]
        [JsonProperty(PropertyName = "p")]
        public string DevicePlatform { get; set; }
        
        [DataMember(Name = "i")]
        [JsonProperty(PropertyName = "i")]
        public string Idiom { get; set; }

        [DataMember(Name = "t")]
        [JsonProperty(PropertyName = "t")]
        public string DeviceType { get; set; }

        /// <summary>
        /// Free text under key "s"; no version format is imposed.
        /// </summary>
        [DataMember(Name = "s")]
        [JsonProperty(PropertyName = "s")]
        public string OsVersion { get; set; }
    }
}
