/*
 * Request body for the world list, carrying only the token and user ID as "token" and "uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    public class WorldListModel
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
    }
}
