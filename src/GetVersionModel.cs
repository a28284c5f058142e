/*
 * Request body for the version call, carrying only the token, serialized as "token".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("getVersion")]
    public class GetVersionModel
    {
        /// <summary>
        /// ユーザートークン
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
