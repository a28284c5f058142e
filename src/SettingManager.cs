/*
 * Loads and saves the app settings, a saved account list and a mic mute flag, as JSON in
 * setting.json under Application.persistentDataPath. Awake fills the static settingModel: it reads
 * the file when the file exists. Otherwise it starts from defaults and, if the older PlayerPrefs
 * account entry exists, moves that entry into the new file and deletes the key. The static getters
 * and setters all share that one instance, and each setter writes the whole model back through
 * SaveSetting, so Awake must run before any of them.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace TorraRex
{
    [System.Serializable]
    public class SettingModel
    {
        public List<SWAccount> accountList = new List<SWAccount>();
        public bool VivoxMicMute = true;
    }

    public class SettingManager : MonoBehaviour
    {
        // アカウント情報のPlayerPrefsのキー
        const string PLAYER_PREFS_ACCOUNT_KEY = "SWAccount";
        private static SettingModel settingModel;

        void Awake()
        {
            string filepath = Application.persistentDataPath + "/setting.json";

            if (!File.Exists(filepath))
            {
                // If the file is missing and no legacy key exists, the defaults stay in memory
                // only; the file is first written on the next SaveSetting.
                settingModel = new SettingModel();

                // 過去にPlayerPrefs使ってた奴のデータを移行する
                if (PlayerPrefs.HasKey(PLAYER_PREFS_ACCOUNT_KEY))
                {
                    string data = PlayerPrefs.GetString(PLAYER_PREFS_ACCOUNT_KEY, "");

                    // The entry holds saved passwords, so only the key is logged.
                    Debug.Log("LoadPlayerPrefs: " + PLAYER_PREFS_ACCOUNT_KEY);

                    if (data != null)
                    {
                        // The legacy entry is Newtonsoft JSON of an SWAccountList, and only its
                        // list is carried over; the mute flag keeps its default.
                        settingModel.accountList = JsonConvert.DeserializeObject<SWAccountList>(data).list;
                    }

                    string json = JsonUtility.ToJson(settingModel);
                    Debug.Log(filepath);

                    StreamWriter writer;
                    writer = new StreamWriter(filepath, false, System.Text.Encoding.GetEncoding("UTF-8"));
                    writer.WriteLine(json);
                    writer.Flush();
                    writer.Close();

                    // The key is deleted only after the file has been written, so a write that
                    // throws leaves the legacy data in place for the next launch.
                    PlayerPrefs.DeleteKey(PLAYER_PREFS_ACCOUNT_KEY);
                }

            }
            else
            {
                // Read data
                StreamReader streamReader = new StreamReader(filepath,Encoding.GetEncoding("UTF-8"));
                string arg = streamReader.ReadToEnd();

                Debug.Log(filepath);

                streamReader.Close();
                // A file that parses but lacks a field leaves that field at the SettingModel
                // default.
                settingModel = JsonUtility.FromJson<SettingModel>(arg);
            }



        }
        // 設定情報を返す
        public static SettingModel GetSetting()
        {
            return settingModel;
        }

        // 設定情報を保存する
        public static void SaveSetting(SettingModel setting)
        {
            settingModel = setting;

            string json = JsonUtility.ToJson(settingModel);
            // The json holds saved passwords, so it is not logged.
            Debug.Log("SaveSetting");

            StreamWriter writer;
            writer = new StreamWriter(Application.persistentDataPath + "/setting.json", false);
            writer.WriteLine(json);
            writer.Flush();
            writer.Close();
        }

        // アカウントリストを初期化する
        public static void DeleteAccountListSetting()
        {
            // Clears the list in place and saves, so the file and the instance returned by
            // GetSetting both lose the accounts.
            settingModel.accountList.Clear();

            SaveSetting(settingModel);
        }
        public static bool GetVivoxMuteOnOff()
        {
            return settingModel.VivoxMicMute;
        }
        public static void SetVivoxMuteOnOff(bool flg)
        {
            settingModel.VivoxMicMute = flg;

            SaveSetting(settingModel);
        }
    }
}
