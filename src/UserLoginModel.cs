/*
 * Mail-and-password login request body that also sends "co_name" and an integer platform; unlike
 * most other bodies, it carries no token.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("userLogin")]
    public class UserLoginModel
    {
        /// <summary>
        /// メールアドレス
        /// </summary>
        [JsonProperty("mail")]
        public string Mail { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
        [JsonProperty("pwd")]
        public string Password { get; set; }

        /// <summary>
        /// Uses the same "co_name" wire name as LoginGuestModel.
        /// </summary>
        [JsonProperty("co_name")]
        public string CoName { get; set; }

        /// <summary>
        /// プラットフォーム
        /// </summary>
        [JsonProperty("platform")]
        public int Platform { get; set; }
    }
}
