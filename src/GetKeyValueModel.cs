/*
 * Request body for reading the value stored under the key1/key2 pair for the calling user, who is
 * identified by token and user ID.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Either key may be null, and Newtonsoft then writes it as JSON null by default.
    /// </summary>
    [JsonObject("getKeyValue")]
    public class GetKeyValueModel
    {
        /// <summary>
        /// ユーザートークン
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

        /// <summary>
        /// キー1
        /// </summary>
        [JsonProperty("key1")]
        public string Key1 { get; set; }

        /// <summary>
        /// キー2
        /// </summary>
        [JsonProperty("key2")]
        public string Key2 { get; set; }
    }
}
