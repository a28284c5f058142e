using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Request for one global key-value entry, looked up by three string keys. A key left null is
    /// sent as JSON null.
    /// </summary>
    [JsonObject("getGlobalKeyValue")]
    public class GetGlobalKeyValueModel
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

        /// <summary>
        /// キー3
        /// </summary>
        [JsonProperty("key3")]
        public string Key3 { get; set; }
    }
}
