/*
 * Request body for the Pf data of another user: the caller's token and ID, plus the user to look
 * up in "to_uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("getPfData")]
    public class GetPfDataModel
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
