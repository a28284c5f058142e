/*
 * Static, scene-independent store for the world list, the current world, the users present and the
 * current world's items. SetWorldInfo fills the world list, which LoginWorld and the path, date
 * and size getters index by wid. SetWorldUserInfo rebuilds the user data from the server list.
 * Add, Remove and Clear methods keep the per-world user and item dictionaries up to date as events
 * arrive. The getters return the live dictionaries rather than copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TorraRex
{
    //表記
    //Word <= ワールド全体を表記する
    //WorldItem <= ワールド内にある３Ｄオブジェクトを指す
    //Item <= Userがアイテムボックスに持ってるｲﾝﾍﾞﾝﾀﾘｰを指す

    public static class WorldManager
    {
        //ワールド一覧のリスト
        private static Dictionary<int, World> worldInfoList;
        //ワールドに入室しているユーザーのリスト
        private static Dictionary<int, WorldUserInfo> worldUserList;
        //入室中のユーザー情報
        private static Dictionary<int, WorldUser> worldUserInfoList;

        //入ってるワールドのwid
        private static int currentWorldId = -1;
        //入ってるワールドのシーン名
        private static string currentWorldScenePath;
        //入ってるシーンの名前
        private static string currentWorldSceneName;

        // 現在のワールドにある３Ｄオブジェクト情報
        private static Dictionary<int, WorldItem> currentWorldItemList;

        /// <summary>
        /// The static constructor creates every dictionary before any member is used, so none of
        /// them is ever null.
        /// </summary>
        static WorldManager()
        {
            worldUserInfoList = new Dictionary<int, WorldUser>();
            worldInfoList = new Dictionary<int, World>();
            worldUserList = new Dictionary<int, WorldUserInfo>();
            currentWorldItemList = new Dictionary<int, WorldItem>();
        }

        //ワールド一覧情報をセット
        public static void SetWorldInfo(WorldListStatusModel data)
        {
            worldInfoList.Clear();
            foreach(World world in data.list)
            {
                // The list is cleared first, so a refresh replaces every entry. A wid repeated
                // within one list makes Add throw ArgumentException.
                worldInfoList.Add(world.wid, world);
            }
        }


        //ワールドに入室した時に指定したwidのワールドをdic:worldInfoListから検索して入る
        public static void LoginWorld(int wid) {
            currentWorldId = wid;
            // An unknown wid makes this lookup throw KeyNotFoundException, but only after
            // currentWorldId has already been set.
            currentWorldScenePath = GetWorldScenePath(wid);
        }

        //ワールドから出た時
        public static void LogoutWorld()
        {
            // Only the id is reset, to -1. The scene path and scene name keep their old values.
            currentWorldId = -1;
        }

        public static string GetWorldScenePath()
        {
            // While logged out, the id is -1, so this throws unless -1 is a key in the world list.
            return GetWorldScenePath(currentWorldId);
        }

        public static string GetWorldScenePath(int wid) {
            // Only the mac entry of world_file is read. GetWorldChangeDateTime and
            // GetWorldFileSize likewise read their mac entries.
            return worldInfoList[wid].world_file.mac;
        }

        //ワールドの最終更新日時。これをもとにダウンロードする際にScene情報を更新するか決める
        public static System.DateTime GetWorldChangeDateTime(int wid)
        {
            return worldInfoList[wid].world_time.mac;
        }

        public static int GetWorldFileSize(int wid)
        {
            return worldInfoList[wid].world_len.mac;
        }

        //いま入ってるworldのwid
        public static int GetCurrentWorldId()
        {
            return currentWorldId;
        }

        public static string GetCurrentWorldName()
        {
            // Returns null both when no world is entered and when the current wid is missing from
            // the list, for example after a refresh that dropped it.
            if(currentWorldId > -1)
            {
                if (worldInfoList.ContainsKey(currentWorldId))
                {
                    return worldInfoList[currentWorldId].world_name;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static string GetCurrentSceneName()
        {
            return currentWorldSceneName;
        }

        public static void SetCurrentSceneName(string name)
        {
            currentWorldSceneName = name;
        }



        //ユーザーの情報
        public static User GetWorldUserInfo(int uid)
        {
            if (worldUserInfoList.ContainsKey(uid))
            {
                // Each call builds a new User, so editing the result leaves the stored WorldUser
                // unchanged.
                return WorldUserToUser(worldUserInfoList[uid]);
            }
            else
            {
                return null;
            }
        }

        public static void SetWorldUserInfo(WorldUserListStatusModel data)
        {
            Debug.Log("入室済み一覧作成");
            worldUserInfoList.Clear();
            // worldUserList is emptied here but not refilled. Its entries must come back through
            // AddWorldUser.
            worldUserList.Clear();
            foreach (WorldUser userinfo in data.list)
            {
                // A uid repeated in the server list makes Add throw ArgumentException.
                worldUserInfoList.Add(userinfo.uid, userinfo);
            }
        }

        public static string GetWorldUserName(int uid)
        {
            if (worldUserInfoList.ContainsKey(uid))
            {
                return worldUserInfoList[uid].user_name;
            }
            else
            {
                return null;
            }
        }

        public static User GetMyWorldUserInfo()
        {
            int uid = UserManager.GetMyUID();
            if (worldUserInfoList.ContainsKey(uid))
            {
                return WorldUserToUser(worldUserInfoList[uid]);
            }
            else
            {
                return null;
            }
        }

        public static User WorldUserToUser(WorldUser worldUser)
        {
            User user = new User();
            user.uid = worldUser.uid;
            user.user_name = worldUser.user_name;
            user.icon_time = worldUser.icon_time;
            user.icon = worldUser.icon;
            // The five copied fields include chr_avatar, stored as chromaKey. is_exist is not
            // carried over.
            user.chromaKey = worldUser.chr_avatar;

            return user;
        }



        // ワールドにいるプレイヤー関連の処理
        //ここから↓

        //入室しているユーザーのリストを取得
        public static Dictionary<int, WorldUserInfo> GetWorldUserList()
        {
            // The live dictionary is returned, so changes made by the caller change the shared
            // state.
            return worldUserList;
        }

        //入室者を指定してリストに追加
        public static void AddWorldUser(int uid, WorldUserInfo info)
        {
            // Add throws ArgumentException if the uid is already present.
            worldUserList.Add(uid, info);
        }

        //退室したユーザーを消す時
        public static void RemoveWorldUser(int uid)
        {
            // Removing an absent uid returns false and does not throw.
            worldUserList.Remove(uid);
        }

        //ワールド変更時に現在のリストクリア
        public static void ClearWorldUserList()
        {
            worldUserList.Clear();
        }


        //入室しているユーザー情報
        public static Dictionary<int, WorldUser> GetWorldUserInfoList()
        {
            return worldUserInfoList;
        }

        public static void AddWorldUserInfoList(int uid, WorldUser info)
        {
            worldUserInfoList.Add(uid, info);
        }

        public static bool IsExistWorldUser(int uid)
        {
            // False both for an unknown uid and for a known user whose is_exist is false.
            if(worldUserInfoList.ContainsKey(uid) && worldUserInfoList[uid].is_exist == true)
            {
                return true;
            }
            else
            {
                return false;  
            }
        }

        public static void SetWorldUserExist(int uid, bool flag)
        {
            // The indexer throws KeyNotFoundException for a uid that is not in the list.
            worldUserInfoList[uid].is_exist = flag;
        }

        // ワールドにいるプレイヤー関連の処理
        // ここまで↑



        // ワールド内にあるアイテムの処理
        // ここから↓
        
        //リストの取得
        public static Dictionary<int, WorldItem> GetCurrentWorldItemList()
        {
            return currentWorldItemList;
        }

        //指定したアイテム情報を取得
        public static WorldItem GetCurrentWorldItem(int wiid)
        {
            // Throws KeyNotFoundException when the wiid is absent.
            return currentWorldItemList[wiid];
        }

        //アイテムの追加
        public static void AddCurrentWorldItem(int wiid, WorldItem item)
        {
            // A wiid that is already present makes Add throw ArgumentException.
            currentWorldItemList.Add(wiid, item);
        }

        //アイテムの削除
        public static void RemoveCurrentWorldItem(int wiid)
        {
            currentWorldItemList.Remove(wiid);
        }

        public static void ClearCurrentWorldItem()
        {
            // Empties only the item list. Users are cleared separately through ClearWorldUserList.
            currentWorldItemList.Clear();
        }

        // ワールド内のアイテムの処理
        // ここまで↑


    }
}
