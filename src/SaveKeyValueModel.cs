using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves an entry under two keys, not scoped to a world. The value is a string.
    /// </summary>
    [JsonObject("saveKeyValue")]
    public class SaveKeyValueModel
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
        /// 保存値
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
