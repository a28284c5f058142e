using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves the user's position in a world. The property names are lowercase x, y and z, unlike
    /// the X, Y and Z in the item models.
    /// </summary>
    [JsonObject("savePosition")]
    public class SavePositionModel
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
        /// x座標
        /// </summary>
        [JsonProperty("x")]
        public float x { get; set; }

        /// <summary>
        /// y座標
        /// </summary>
        [JsonProperty("y")]
        public float y { get; set; }

        /// <summary>
        /// z座標
        /// </summary>
        [JsonProperty("z")]
        public float z { get; set; }
    }
}
