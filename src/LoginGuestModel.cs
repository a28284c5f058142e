/*
 * Guest login request body with "co_name", a user ID, a user name and an integer platform; uid is
 * a string here, unlike the int uid in the other bodies.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("loginGuest")]
    public class LoginGuestModel
    {
        [JsonProperty("co_name")]
        public string CoName { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        [JsonProperty("uid")]
        public string Uid { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        [JsonProperty("user_name")]
        public string UserName { get; set; }

        /// <summary>
        /// プラットフォーム
        /// </summary>
        [JsonProperty("platform")]
        public int Platform { get; set; }
    }
}
