using System;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// ワールド上のユーザー情報
    /// </summary>
    public class User
    {
        /**
         * ユーザーを一位に識別する番号
         */
        public int uid;

        /**
         * ユーザーの名前
         */
        public string user_name;

        /**
         * ユーザーアイコンファイルのID
         */
        public string icon;

        /**
         * ユーザーアイコンの更新時間
         */
        public DateTime icon_time;
        /**
         * ユーザーのクロマキー情報
         */
        public ChromaKey chromaKey;

    }
}
