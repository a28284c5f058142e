/*
 * Request body for fetching data about another user: the caller's token and ID, the target in
 * "to_uid", and an integer "authed" value.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Authed is sent as a plain int, and the serializer does not check its range.
    /// </summary>
    [JsonObject("getBcData")]
    public class GetBcDataModel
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
