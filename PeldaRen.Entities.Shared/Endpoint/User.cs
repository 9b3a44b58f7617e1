/*
 * Describes a signed-in user, with each value under a one-letter JSON key. It holds an ID, an
 * access token with its lifetime, a set of roles and profile fields such as names, picture and
 * email.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    public class User
    {
        [DataMember(Name = "i")]
        [JsonProperty(PropertyName = "i")]
        public long ID { get; set; }

        [DataMember(Name = "t")]
        [JsonProperty(PropertyName = "t")]
        public string Token { get; set; }

        /// <summary>
        /// A plain DateTime, so how its time zone is read depends on the serializer and on the
        /// incoming value.
        /// </summary>
        [DataMember(Name = "l")]
        [JsonProperty(PropertyName = "l")]
        public DateTime TokenLifetime { get; set; }

        /// <summary>
        /// An array that stays null when key "r" is absent, so check it before iterating.
        /// </summary>
        [DataMember(Name = "r")]
        [JsonProperty(PropertyName = "r")]
        public string[] Roles { get; set; }
        
        [DataMember(Name = "n")]
        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }

        [DataMember(Name = "g")]
        [JsonProperty(PropertyName = "g")]
        public string GivenName { get; set; }

        [DataMember(Name = "u")]
        [JsonProperty(PropertyName = "u")]
        public string SurName { get; set; }

        [DataMember(Name = "p")]
        [JsonProperty(PropertyName = "p")]
        public string Picture { get; set; }

        [DataMember(Name = "m")]
        [JsonProperty(PropertyName = "m")]
        public string Email { get; set; }
    }
}
