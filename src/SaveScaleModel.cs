using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves a per-axis scale. It shares the x, y and z keys with the position and rotation saves.
    /// </summary>
    [JsonObject("saveScale")]
    public class SaveScaleModel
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
        /// X軸スケール
        /// </summary>
        [JsonProperty("x")]
        public float x { get; set; }

        /// <summary>
        /// y軸スケール
        /// </summary>
        [JsonProperty("y")]
        public float y { get; set; }

        /// <summary>
        /// Z軸スケール
        /// </summary>
        [JsonProperty("z")]
        public float z { get; set; }
    }
}
