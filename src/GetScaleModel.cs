/*
 * Request body for a user's scale in a world, where "uid" is the caller and "cond_uid" is the user
 * being checked.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Has the same fields and wire names as GetPositionModel and GetRotationModel.
    /// </summary>
    [JsonObject("getScale")]
    public class GetScaleModel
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
        /// 確認ユーザーID
        /// </summary>
        [JsonProperty("cond_uid")]
        public int CondUid { get; set; }
    }
}
