/*
 * Request body for cancelling an outgoing web call: the caller's token and user ID, and the
 * callee's ID in "to_uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("sendWebCallCancel")]
    public class SendWebCallCancelModel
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
        /// 発信先ユーザーID
        /// </summary>
        [JsonProperty("to_uid")]
        public int ToUid { get; set; }
    }
}
