/*
 * Request body for a user's item list, holding just the token and user ID, serialized as "token"
 * and "uid".
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    public class GetItemListModel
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
