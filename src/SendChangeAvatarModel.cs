using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Announces an avatar change in a world. Aid is a string here, and there is no JsonObject
    /// attribute.
    /// </summary>
    public class SendChangeAvatarModel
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
        /// アバターID
        /// </summary>
        [JsonProperty("aid")]
        public string Aid { get; set; }

        /// <summary>
        /// 独り言送信可/否
        /// </summary>
        [JsonProperty("except_me")]
        public bool ExceptMe { get; set; }
    }
}
