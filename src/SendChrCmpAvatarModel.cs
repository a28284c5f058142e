/*
 * Request body sent in a world with the token, user ID and world ID, an integer "cond" and an
 * "except_me" flag.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("sendChrCmpAvatar")]
    public class SendChrCmpAvatarModel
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
        /// Cond is sent as a raw integer, with no check on its range.
        /// </summary>
        [JsonProperty("cond")]
        public int Cond { get; set; }

        /// <summary>
        /// 独り言
        /// </summary>
        [JsonProperty("except_me")]
        public bool ExceptMe { get; set; }
    }
}
