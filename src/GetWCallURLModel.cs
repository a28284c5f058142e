/*
 * Request body for the WCall URL call: the caller's token and user ID, with the other user's ID in
 * "to_uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("getWCallURL")]
    public class GetWCallURLModel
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
    }
}
