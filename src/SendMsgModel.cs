using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Sends a message in a world aimed at the user given by CondUid. ExceptMe is a bool and is
    /// serialized as true or false.
    /// </summary>
    [JsonObject("sendMsg")]
    public class SendMsgModel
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
        /// 対象ユーザーID
        /// </summary>
        [JsonProperty("cond_uid")]
        public int CondUid { get; set; }

        /// <summary>
        /// メッセージ
        /// </summary>
        [JsonProperty("msg")]
        public string Msg { get; set; }

        /// <summary>
        /// 独り言
        /// </summary>
        [JsonProperty("except_me")]
        public bool ExceptMe { get; set; }
    }
}
