/*
 * Request body with the caller's token and uid plus a target to_uid. Newtonsoft.Json attributes
 * map each property to those keys under the object name deleteBcCERT.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("deleteBcCERT")]
    public class DeleteBcCERTModel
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
        /// ユーザー登録の対象ユーザーのUID
        /// </summary>
        [JsonProperty("to_uid")]
        public int ToUid { get; set; }
    }
}
