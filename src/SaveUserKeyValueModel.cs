using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves an entry against the user named by CondUid. Q sets whether others may change it when
    /// the key is duplicated.
    /// </summary>
    [JsonObject("saveUserKeyValue")]
    public class SaveUserKeyValueModel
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
        /// 確認ユーザーID
        /// </summary>
        [JsonProperty("cond_uid")]
        public int CondUid { get; set; }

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
        /// 保存値
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
