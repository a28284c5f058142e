using Newtonsoft.Json;

/// <summary>
/// 通信したら帰ってくるステータス
/// </summary>
namespace TorraRex
{
    /// <summary>
    /// Pushed status carrying a user's new rotation in degrees. It reuses the x, y and z keys of
    /// the position status.
    /// </summary>
    [JsonObject("changeRotationStatus")]
    public class ChangeRotationStatusModel
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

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
