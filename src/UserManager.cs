/*
 * Holds the current user table keyed by uid, the local player's own uid and the next world to move
 * to. SetUserInfo replaces the whole table on each call. Name and info lookups return null for any
 * uid not in the table, which includes the player's own uid before the list arrives. Uid ranges
 * separate regular users, objects and guests, but only the guest range is tested here.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex
{
    public static class UserManager
    {
        // ユーザー情報リスト
        private static Dictionary<int, User> userInfoList = new Dictionary<int, User>();

        // プレイヤ情報
        private static int myUid; // 現在の自分のID（プレイヤーを見分けるのに使用する）

        private const int GENERAL_USER_UID_MIN = 0; // 一般ユーザーの最小値
        private const int GENERAL_USER_UID_MAX = 49999; // 一般ユーザーの最大値

        private const int OBJECT_UID_MIN = 50000; // オブジェクトの最小値
        private const int OBJECT_UID_MAX = 99999; // オブジェクトの最大値

        private const int GUEST_UID_MIN = 1000000; // ゲストの最小値
        private const int GUEST_UID_MAX = 1999999; // ゲストの最大値

        private static int myNextWorldId = 0; // 次に行きたい場所（無い場合は0）

        // ユーザー情報リストを更新する
        public static void SetUserInfo(UserListStatusModel data)
        {
            userInfoList.Clear();

            foreach (User ui in data.list)
            {
                // Add throws ArgumentException if data.list repeats a uid, leaving the table
                // filled up to that entry.
                userInfoList.Add(ui.uid, ui);
            }
        }

        // 名前を返す
        public static string GetMyName()
        {
            if (userInfoList.ContainsKey(myUid))
            {
                return userInfoList[myUid].user_name;
            }

            return null;
        }

        // 自分のUIDを取得
        public static int GetMyUID()
        {
            return myUid;
        }

        // 自分のユーザー情報を取得
        public static User GetMyUserInfo()
        {
            Debug.Log("GetMyUserInfo: " + myUid);
            if (userInfoList.ContainsKey(myUid))
            {
                return userInfoList[myUid];
            }

            return null;
        }

        // 自分のUIDを設定する
        public static void SetMyUID(int no)
        {
            myUid = no;

            // ゲストユーザだったらUIDをローカルに保持する
            if (IsGuestUser(no))
            {
                // Only guest uids are stored in PlayerPrefs under "uid"; setting a regular uid
                // leaves any earlier stored guest uid in place.
                PlayerPrefs.SetInt("uid", no);
                PlayerPrefs.Save();
            }
        }

        // 次に移動したいワールドを取得する
        public static int GetMyNextWorldId()
        {
            return myNextWorldId;
        }

        // 次に移動したいワールドを設定する
        public static void SetMyNextWorldNo(int wid)
        {
            myNextWorldId = wid;
        }

        // UIDからゲストユーザーかどうか返す
        public static bool IsGuestUser(int uid)
        {
            // 1000000 ～ 1999999
            if (uid >= GUEST_UID_MIN && uid <= GUEST_UID_MAX)
            {
                return true; // ゲスト
            }
            else
            {
                return false; // ゲスト以外
            }
        }

        // 自分がゲストユーザーかどうか返す
        public static bool IsMyGuestUser()
        {
            return IsGuestUser(myUid);
        }

        // UIDから名前を返す
        public static string GetUserName(int uid)
        {
            if (userInfoList.ContainsKey(uid))
            {
                return userInfoList[uid].user_name;
            }

            return null;
        }

    }
}
