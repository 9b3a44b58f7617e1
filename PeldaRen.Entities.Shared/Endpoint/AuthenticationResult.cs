/*
 * Holds the answer to a sign-in under one-letter keys: a success flag, an error text, identity
 * fields and the signed-in User.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace PeldaRen.Entities.Shared.Endpoint
{
    [JsonObject]
    public class AuthenticationResult
    {
        [DataMember(Name = "s")]
        [JsonProperty(PropertyName = "s")]
        public bool Success {get; set;}
        
        [DataMember(Name = "e")]
        [JsonProperty(PropertyName = "e")]
        public string Exception {get; set;}
        
        [DataMember(Name = "h")]
        [JsonProperty(PropertyName = "h")]
        public string HD {get; set;}
        
        [DataMember(Name = "b")]
        [JsonProperty(PropertyName = "b")]
        public string Sub {get; set;}
        
        /// <summary>
        /// Nullable, so a reply without key "v" deserializes as null rather than false.
        /// </summary>
        [DataMember(Name = "v")]
        [JsonProperty(PropertyName = "v")]
        public bool? EmailVerified { get; set; }
        
        [DataMember(Name = "u")]
        [JsonProperty(PropertyName = "u")]
        public User User { get; set; }
    }
}
