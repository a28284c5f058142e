/*
 * Request body listing a user's saved favorites in one world; the C# WorldId is sent under the
 * shorter wire name "wid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    public class GetFavoriteListModel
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
    }
}
