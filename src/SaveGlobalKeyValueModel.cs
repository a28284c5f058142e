using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves a global entry under three keys. Q is an int that sets whether other users may change
    /// the entry when the key already exists. The value is always a string, so callers must
    /// serialize any structured data first.
    /// </summary>
    [JsonObject("saveGlobalKeyValue")]
    public class SaveGlobalKeyValueModel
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
        /// 重複時他のユーザーからの変更の可/否
        /// </summary>
        [JsonProperty("q")]
        public int Q { get; set; }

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

        /// <summary>
        /// 保存値
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
