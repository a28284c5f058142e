using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Sends animation text to a world. When ExceptMe is true, the sender counts the message as
    /// talking to itself.
    /// </summary>
    [JsonObject("sendAnime")]
    public class SendAnimeModel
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
        /// テキスト
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// 独り言かどうか
        /// </summary>
        [JsonProperty("except_me")]
        public bool ExceptMe { get; set; }
    }
}
