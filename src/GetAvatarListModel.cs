/*
 * Request body for a user's avatar list, carrying only the token and user ID, sent as "token" and
 * "uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    public class GetAvatarListModel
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
