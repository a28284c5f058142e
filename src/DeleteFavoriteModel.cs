/*
 * Request body for removing a favorite. The favorite is picked by world id together with its name.
 * Unlike the other request models, it has no JsonObject attribute, but JsonProperty still fixes
 * each key name.
 */
using Newtonsoft.Json;
namespace TorraRex
{

    public class DeleteFavoriteModel
    {

        /// <summary>
        /// 自分のユーザー情報取得トークン
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// ログインユーザのUID
        /// </summary>
        [JsonProperty("uid")]
        public int Uid { get; set; }

        /// <summary>
        /// お気に入りを削除するワールドのWID
        /// </summary>
        [JsonProperty("wid")]
        public int WorldId { get; set; }


        /// <summary>
        /// 削除するお気に入り地点の名前
        /// </summary>
        [JsonProperty("favorite_name")]
        public string FavoriteName { get; set; }

    }

}
