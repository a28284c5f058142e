using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Places an item in a world. Iid is the item type, which differs from the Wiid used once the
    /// item has been placed. Rotation values are in degrees.
    /// </summary>
    [JsonObject("saveWorldItem")]
    public class SaveWorldItemModel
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
        /// アイテムID
        /// </summary>
        [JsonProperty("iid")]
        public int Iid { get; set; }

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
