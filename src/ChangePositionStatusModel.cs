using Newtonsoft.Json;

/// <summary>
/// 通信したら帰ってくるステータス
/// </summary>
namespace TorraRex
{
    /// <summary>
    /// Pushed status carrying a user's new position. The lowercase x, y and z match the save
    /// request's keys.
    /// </summary>
    [JsonObject("changePositionStatus")]
    public class ChangePositionStatusModel
    {
        /// <summary>
        /// ユーザーID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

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
