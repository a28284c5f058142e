/*
 * Keeps a static cache of saved id and password entries that mirrors the accountList of the
 * setting held by SettingManager. GetAccountList reloads the cache from that setting, and each
 * mutator that changes an entry writes the whole list back at once. Saving replaces the stored
 * list with the cache, so GetAccountList should run first; otherwise changes start from the empty
 * list the static constructor makes and overwrite what was stored.
 */
namespace TorraRex
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class AccountController
    {
        private const string PLAYER_PREFS_ACCOUNT_KEY = "SWAccount";
        /// <summary>
        /// Shared by every method and replaced wholesale on each load, so a list returned earlier
        /// stops being the one mutated after the next reload.
        /// </summary>
        private static List<SWAccount> accountList;

        static AccountController()
        {
            accountList = new List<SWAccount>();
        }

        public static List<SWAccount> GetAccountList()
        {
            // The stored list may be null; the check below swaps in a new empty list, which is
            // only written back once a mutator saves.
            LoadPlayerPrefs();

            if (accountList == null)
                accountList = new List<SWAccount>();
            if(accountList.Count <= 0)
            {
                accountList.Clear();
            }
            return accountList;
        }

        /// <summary>
        /// Upserts by id: an existing id has its password replaced and saved only when it differs,
        /// and a new id is appended unselected and saved.
        /// </summary>
        public static void SaveAccount(string id, string password)
        {
            if (accountList.Any(account => account.id == id))
            {
                int index = accountList.FindIndex(account => account.id == id);
                if (accountList[index].password != password)
                {
                    accountList[index].password = password;
                    SavePlayerPrefs();
                }
            }
            else
            {
                SWAccount newaccount = new SWAccount();
                newaccount.id = id;
                newaccount.password = password;
                newaccount.selected = false;

                accountList.Add(newaccount);
                SavePlayerPrefs();
            }
        }

        /// <summary>
        /// An unknown id changes nothing; otherwise the first selected entry is cleared and the
        /// target is marked, with each change saved separately.
        /// </summary>
        public static void SetSelectID(string id)
        {
            if (accountList.Any(account => account.id == id))
            {
                if (accountList.Any(account => account.selected))
                {
                    int selectedIndex = accountList.FindIndex(account => account.selected);
                    if (accountList[selectedIndex].selected)
                    {
                        accountList[selectedIndex].selected = false;
                        SavePlayerPrefs();
                    }
                }
                int index = accountList.FindIndex(account => account.id == id);
                if (!accountList[index].selected)
                {
                    accountList[index].selected = true;
                    SavePlayerPrefs();
                }
            }
        }

        public static void RemoveAccount(string id)
        {
            if (accountList.Any(account => account.id == id))
            {
                int index = accountList.FindIndex(account => account.id == id);
                accountList.RemoveAt(index);
                SavePlayerPrefs();
            }
        }

        public static void RemovePlayerPrefs()
        {
            SettingManager.DeleteAccountListSetting();
        }

        private static void LoadPlayerPrefs()
        {
            accountList = SettingManager.GetSetting().accountList;
        }

        /// <summary>
        /// Writes back the whole setting with only its account list replaced, so the other settings
        /// stay as loaded.
        /// </summary>
        private static void SavePlayerPrefs()
        {
            if (accountList != null)
            {
                SettingModel setting = SettingManager.GetSetting();
                setting.accountList = accountList;
                SettingManager.SaveSetting(setting);
            }
        }
    }
}
