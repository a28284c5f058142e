/*
 * Holds app-wide avatar state in static dictionaries: spawned avatars keyed by user ID, model info
 * and prefabs keyed by avatar ID or file name, plus the local player's avatar status and selected
 * avatar ID. An avatar enters the list through SetSpawnAvatarInfo and leaves through
 * RemoveAvatarList. Its animator and current animation are attached to that entry later by the
 * setters, which do nothing for users not yet spawned. The add methods keep the first value stored
 * for a key and ignore later ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TorraRex {
    public static class AvatarManager {

        // avatar
        private static Dictionary<int, SWAvatarInfo> avatarList = new Dictionary<int, SWAvatarInfo>(); // ユーザアバターリスト
        private static string playerAvatarStatus = SWAvatarStatus.NOT_EXISTS; // このアプリケーションを使用する際に必要なステータス）

        // avatarModel
        private static Dictionary<string, AvatarModelInfo> avatarModelList = new Dictionary<string, AvatarModelInfo>();
        private static Dictionary<string, GameObject> avatarPrefabList = new Dictionary<string, GameObject>();
        private static Dictionary<string, SelectAvatarInfo> selectAvatarInfoList = new Dictionary<string, SelectAvatarInfo>();

        // path
        private static string currentAvatarPath;                         // 現在表示されているPlayerAvatarのパス
        /// <summary>
        /// Starts at the default ID; a const can seed a static field regardless of declaration
        /// order.
        /// </summary>
        private static string selectMyAvatarId = DEFAULT_AVATAR_ID;         // 選択中の自分のアバターID
        private const string DEFAULT_AVATAR_ID = "d1";

        public static SWAvatarInfo GetMyAvatar() {
            // Returns null until the local user's avatar has been spawned.
            int uid = UserManager.GetMyUID();
            if (avatarList.ContainsKey(uid)) {
                return avatarList[uid];
            }
            return null;
        }

        public static string GetDefaultAvatarId() {
            return DEFAULT_AVATAR_ID;
        }


        public static int GetSelectAvatarNo(string aid) {
            if (selectAvatarInfoList.ContainsKey(aid)) {
                return selectAvatarInfoList[aid].no;
            }
            // An unknown avatar ID yields 0 rather than an error.
            return 0;
        }

        public static string GetSelectMyAvatarId() {
            return selectMyAvatarId;
        }

        public static void SetSelectMyAvatarId(string aid) {
            selectMyAvatarId = aid;
        }

        public static Transform GetAvatarTransform(int uid) {
            // No existence check here: an unregistered uid throws KeyNotFoundException, so call
            // only for spawned users.
            return avatarList[uid].avatarObject.transform;
        }


        public static SWAvatar GetAvatar(int uid) {
            if (avatarList.ContainsKey(uid)) {
                return avatarList[uid].avatar;
            }
            return null;
        }

        public static GameObject GetAvatarObject(int uid) {
            if (avatarList.ContainsKey(uid)) {
                return avatarList[uid].avatarObject;
            }
            return null;
        }

        public static Animator GetAvatarAnimator(int uid) {
            if (avatarList.ContainsKey(uid)) {
                return avatarList[uid].animator;
            }
            return null;
        }

        public static void SetAvatarAnimator(int uid, Animator animator) {
            if (avatarList.ContainsKey(uid)) {
                // Silently ignored when the user has no entry, so the animator must be set after
                // spawning.
                avatarList[uid].animator = animator;
            }
        }

        public static string GetCurrentAvatarAnimation(int uid) {
            if (avatarList.ContainsKey(uid)) {
                return avatarList[uid].currentAnimation;
            }
            return null;
        }

        public static void SetCurrentAvatarAnimation(int uid, string animation) {
            if (avatarList.ContainsKey(uid)) {
                avatarList[uid].currentAnimation = animation;
            }
        }

        public static string GetPlayerAvatarStatus() {
            return playerAvatarStatus;
        }

        public static void SetPlayerAvatarStatus(string status) {
            playerAvatarStatus = status;
        }

        public static void AddAvatarPrefabList(string filename, GameObject obj) {
            // A second prefab with the same file name is dropped and the first one stays cached.
            if ( !avatarPrefabList.ContainsKey(filename) ) {
                avatarPrefabList.Add(filename, obj);
            }
        }
        public static GameObject GetAvatarPrefab(string filename) {
            if (avatarPrefabList.ContainsKey(filename)) {
                return avatarPrefabList[filename];
            }
            return null;
        }

        public static string GetAvatarPath(string aid) {
            // Indexes directly and throws KeyNotFoundException for an unregistered ID;
            // IsAvatarFileExist can be checked first.
            return avatarModelList[aid].avatar_file.mac;
        }
        public static DateTime GetAvatarChangeDateTime(string aid) {
            return avatarModelList[aid].avatar_time.mac;

        }

        public static void SetSpawnAvatarInfo(int uid, SWAvatar avatar, GameObject obj) {
            // A repeated spawn for the same uid keeps the existing entry, so the old avatar and
            // object are not replaced.
            if (!avatarList.ContainsKey(uid)) {
                SWAvatarInfo info = new SWAvatarInfo();
                info.avatar = avatar;
                info.avatarObject = obj;
                // Every new entry starts on the default avatar ID; the animator and animation are
                // not set here.
                info.currentAvatarId = GetDefaultAvatarId();
                avatarList.Add(uid, info);
            }


        }

        public static bool IsAvatarFileExist(string aid) {
            // True only when the ID was registered through AddAvatarModelList; an empty list gives
            // false.
            if (avatarModelList.Count > 0) {
                if (avatarModelList.ContainsKey(aid)) {
                    return true;
                }
                else {
                    return false;
                }
            }
            else {
                return false;
            }
        }

        public static void RemoveAvatarList(int uid) {
            avatarList.Remove(uid);
        }

        public static Dictionary<int, SWAvatarInfo> GetAvatarList() {
            // Returns the live dictionary itself, so changes made by callers alter the shared
            // list.
            return avatarList;
        }

        public static SWAvatarInfo GetAvatarInfo(int uid) {
            if (avatarList.ContainsKey(uid)) {
                return avatarList[uid];
            }
            return null;
        }

        public static void AddAvatarModelList(string aid, AvatarModelInfo model) {
            if (avatarModelList.ContainsKey(aid) == false) {
                avatarModelList.Add(aid, model);
            }
        }
        
    }
}
