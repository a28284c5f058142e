/*
 * Per-user record for a world. It holds identity and icon data, an avatar given as per-platform
 * files with change times, chroma key settings in chr_avatar, and nine float values for position,
 * rotation and scale as named in the field comments. An is_exist flag completes the record.
 */
using System;
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// ワールド上のユーザーの情報
    /// </summary>
    public class WorldUser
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
      * solidAVATARファイルのID
      */
        public string aid;

        /**
         * ユーザーアイコンの更新時間
         */
        public DateTime icon_time;

        public string waid;
        /// <summary>
        /// avatar_file and avatar_time use the AssetPlatform and AssetChangeDateTime shapes, with
        /// one entry per platform key, like AvatarModelInfo and World.
        /// </summary>
        public AssetPlatform avatar_file;
        public AssetChangeDateTime avatar_time;
        /// <summary>
        /// chr_avatar has the same ChromaKey shape that SWAvatar reads from User.chromaKey for its
        /// video screen.
        /// </summary>
        public ChromaKey chr_avatar;


        /**
        * X座標
        */
        public float x;

        /**
         * Y座標
         */
        public float y;

        /**
         * Z座標
         */
        public float z;

        /**
         * X方向回転角
         */
        public float rx;

        /**
         * Y方向回転角
         */
        public float ry;

        /**
         * Z方向回転角
         */
        public float rz;

        /**
         * X方向のスケール
         */
        public float sx;

        /**
         * Y方向のスケール
         */
        public float sy;

        /**
         * Z方向のスケール
         */
        public float sz;

        /**
         * ワールド上に存在しているかどうか
         */
        public bool is_exist;
    }
}
