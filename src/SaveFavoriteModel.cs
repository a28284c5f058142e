using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves a named favorite spot in a world. It carries a position (x, y, z) and a rotation in
    /// degrees (rx, ry, rz).
    /// </summary>
    public class SaveFavoriteModel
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
        public int WorldId { get; set; }

        /// <summary>
        /// お気に入り名
        /// </summary>
        [JsonProperty("favorite_name")]
        public string FavoriteName { get; set; }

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
