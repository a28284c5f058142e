/*
 * Request body for deleting an entry that is addressed by the two keys key1 and key2. The global
 * variant adds key3 and q; this one carries only the token and uid besides the keys.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("deleteKeyValue")]
    public class DeleteKeyValueModel
    {
        /// <summary>
        /// 自分のユーザー情報取得トークン
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// ログインユーザーのUID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

        /// <summary>
        /// キーの第1キー
        /// </summary>
        [JsonProperty("key1")]
        public string Key1 { get; set; }

        /// <summary>
        /// キーの第2キー
        /// </summary>
        [JsonProperty("key2")]
        public string Key2 { get; set; }
    }
}
