/*
 * Request body for deleting an item by the key pair key1 and key2, along with the caller's token
 * and uid and an integer q. Newtonsoft.Json writes these under the names in the JsonProperty
 * attributes, inside an object named deleteUserKeyValue.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("deleteUserKeyValue")]
    public class DeleteUserKeyValueModel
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
        /// 削除するデータ
        /// </summary>
        [JsonProperty("q")]
        public int Q { get; set; }

        /// <summary>
        /// 削除するアイテムのKEY1
        /// </summary>
        [JsonProperty("key1")]
        public string Key1 { get; set; }

        /// <summary>
        /// 削除するアイテムのKEY2
        /// </summary>
        [JsonProperty("key2")]
        public string Key2 { get; set; }
    }
}
