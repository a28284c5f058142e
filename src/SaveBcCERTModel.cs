/*
 * Request body for saving a BcCERT entry from the caller toward the user in "to_uid", with an
 * integer "authed" value.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Its fields and wire names match GetBcDataModel exactly.
    /// </summary>
    [JsonObject("saveBcCERT")]
    public class SaveBcCERTModel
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
        [JsonProperty("to_uid")]
        public int ToUid { get; set; }

        /// <summary>
        /// ±認証要求
        /// </summary>
        [JsonProperty("authed")]
        public int Authed { get; set; }
    }
}
