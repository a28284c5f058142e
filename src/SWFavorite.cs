namespace TorraRex
{
    /// <summary>
    /// ユーザーのお気に入り地点情報
    /// </summary>
    public class SWFavorite
    {
        /**
         * お気に入りの地点の名前
         */
        public string favorite_name;

        /**
         * 地点のX座標
         */
        public float x;

        /**
         * 地点のY座標
         */
        public float y;

        /**
         * 地点のZ座標
         */
        public float z;

        /**
         * 地点のX方向の回転角
         */
        public float rx;

        /**
         * 場所の地点のY方向の回転角
         */
        public float ry;

        /**
         * 場所の地点のZ方向の回転角
         */
        public float rz;
    }
}
