using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// x, y and z are per-axis scale factors read from the avatar's local scale, where 1 means
    /// unscaled.
    /// </summary>
    [JsonObject("changeScale")]
    public class ChangeScaleModel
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
        /// ユーザーが存在しているワールドのWID
        /// </summary>
        [JsonProperty("wid")]
        public int WorldId { get; set; }

        /// <summary>
        /// ユーザーの位置の横軸の成分の大きさ
        /// </summary>
        [JsonProperty("x")]
        public float x { get; set; }

        /// <summary>
        /// ユーザーの位置の横軸上に垂直な縦軸の成分の大きさ
        /// </summary>
        [JsonProperty("y")]
        public float y { get; set; }

        /// <summary>
        /// ユーザーの位置の横軸上に垂直な奥行き軸の成分の大きさ
        /// </summary>
        [JsonProperty("z")]
        public float z { get; set; }
    }
}
