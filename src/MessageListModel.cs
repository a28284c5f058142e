using UnityEngine;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// Paged request for a world's messages. Page and PageSize are sent as given, so an unset value
    /// goes out as 0.
    /// </summary>
    public class MessageListModel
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
        /// ページ数
        /// </summary>
        [JsonProperty("page")]
        public int Page { get; set; }

        /// <summary>
        /// ページサイズ
        /// </summary>
        [JsonProperty("page_size")]
        public int PageSize { get; set; }
    }
}
