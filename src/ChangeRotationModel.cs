/*
 * Request body for reporting a user's rotation. The JsonObject and JsonProperty attributes make
 * Newtonsoft.Json write the properties under the short keys token, uid, wid, x, y and z. The keys
 * match ChangePositionModel and ChangeScaleModel, so the three requests differ only in object name
 * and meaning.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    [JsonObject("changeRotation")]
    public class ChangeRotationModel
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
        /// ユーザーの位置の横軸の成分の向き
        /// </summary>
        [JsonProperty("x")]
        public float x { get; set; }

        /// <summary>
        /// ユーザーの位置の横軸上に垂直な縦軸の成分の向き
        /// </summary>
        [JsonProperty("y")]
        public float y { get; set; }

        /// <summary>
        /// ユーザーの位置の横軸上に垂直な奥行き軸の成分の向き
        /// </summary>
        [JsonProperty("z")]
        public float z { get; set; }
    }
}
