using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// The item is named by wiid, the placement id from WorldItem, within world wid. q is sent as
    /// well.
    /// </summary>
    [JsonObject("deleteWorldItem")]
    public class DeleteWorldItemModel
    {
        /// <summary>
        /// 自分のユーザー情報取得トークン
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// ログインユーザのUID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

        /// <summary>
        /// ワールドのWID
        /// </summary>
        [JsonProperty("wid")]
        public int Wid { get; set; }

        /// <summary>
        /// アイテムを一意に識別するWIID
        /// </summary>
        [JsonProperty("wiid")]
        public int Wiid { get; set; }

        /// <summary>
        /// 削除するデータ
        /// </summary>
        [JsonProperty("q")]
        public int Q { get; set; }
    }
}
