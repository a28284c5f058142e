using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Saves a rotation in degrees. The angles go out under the plain x, y and z keys, the same
    /// keys a position uses.
    /// </summary>
    [JsonObject("savePosition")]
    public class SaveRotationModel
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
        /// X軸回転度数
        /// </summary>
        [JsonProperty("x")]
        public float x { get; set; }

        /// <summary>
        /// y軸回転度数
        /// </summary>
        [JsonProperty("y")]
        public float y { get; set; }

        /// <summary>
        /// Z軸回転度数
        /// </summary>
        [JsonProperty("z")]
        public float z { get; set; }
    }
}
