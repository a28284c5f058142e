using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Sent with the user's token, uid and world id. In SWAvatar, x, y and z come from the parent's
    /// local position.
    /// </summary>
    [JsonObject("changePosition")]
    public class ChangePositionModel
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
        /// 移動を実行したワールドのWID
        /// </summary>
        [JsonProperty("wid")]
        public int WorldId { get; set; }

        /// <summary>
        /// ユーザーの位置のX座標
        /// </summary>
        [JsonProperty("x")]
        public float x { get; set; }

        /// <summary>
        /// ユーザーの位置のY座標
        /// </summary>
        [JsonProperty("y")]
        public float y { get; set; }

        /// <summary>
        /// ユーザーの位置のZ座標
        /// </summary>
        [JsonProperty("z")]
        public float z { get; set; }
    }
}
