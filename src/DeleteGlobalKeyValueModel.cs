using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Q is sent as an int alongside three keys that match GlobalKeyValue's key1 to key3.
    /// </summary>
    [JsonObject("deleteGlobalKeyValue")]
    public class DeleteGlobalKeyValueModel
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
        /// キーの第1キー
        /// </summary>
        [JsonProperty("key1")]
        public string Key1 { get; set; }

        /// <summary>
        /// キーの第2キー
        /// </summary>
        [JsonProperty("key2")]
        public string Key2 { get; set; }

        /// <summary>
        /// キーの第3キー
        /// </summary>
        [JsonProperty("key3")]
        public string Key3 { get; set; }
    }
}
