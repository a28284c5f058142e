using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Request to move a placed item. Wiid names the placed instance, not the item type. Rotation
    /// values are angles in degrees, and Q flags whether the owner is the one operating.
    /// </summary>
    [JsonObject("moveWorldItem")]
    public class MoveWorldItemModel
    {
        /// <summary>
        /// ユーザートークン
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// ユーザーID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

        /// <summary>
        /// ワールドID
        /// </summary>
        [JsonProperty("wid")]
        public int Wid { get; set; }

        /// <summary>
        /// ワールドアイテムID
        /// </summary>
        [JsonProperty("wiid")]
        public int Wiid { get; set; }

        /// <summary>
        /// オーナーユーザー操作有無
        /// </summary>
        [JsonProperty("q")]
        public int Q { get; set; }

        /// <summary>
        /// x座標
        /// </summary>
        [JsonProperty("x")]
        public float X { get; set; }

        /// <summary>
        /// y座標
        /// </summary>
        [JsonProperty("y")]
        public float Y { get; set; }

        /// <summary>
        /// z座標
        /// </summary>
        [JsonProperty("z")]
        public float Z { get; set; }

        /// <summary>
        /// X軸回転度数
        /// </summary>
        [JsonProperty("rx")]
        public float Rx { get; set; }

        /// <summary>
        /// y軸回転度数
        /// </summary>
        [JsonProperty("ry")]
        public float Ry { get; set; }

        /// <summary>
        /// Z軸回転度数
        /// </summary>
        [JsonProperty("rz")]
        public float Rz { get; set; }
    }
}
