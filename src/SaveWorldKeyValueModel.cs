using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves a world-scoped entry under two keys. The value is a string.
    /// </summary>
    [JsonObject("saveWorldKeyValue")]
    public class SaveWorldKeyValueModel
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
        /// ワールドID
        /// </summary>
        [JsonProperty("wid")]
        public int WorldId { get; set; }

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
