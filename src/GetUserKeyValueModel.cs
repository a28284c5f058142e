/*
 * Request body for reading the value stored under key1/key2 for the user in "cond_uid", sent by
 * the caller identified by token and "uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Unlike GetKeyValueModel, this adds cond_uid, which names a user separate from the caller.
    /// </summary>
    [JsonObject("getUserKeyValue")]
    public class GetUserKeyValueModel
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
