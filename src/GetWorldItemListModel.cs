/*
 * Request body listing the items in one world for a user; WorldId goes on the wire as "wid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    public class GetWorldItemListModel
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
