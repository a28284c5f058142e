/*
 * Account entries for player settings. SWAccountList wraps them under the JSON key list, and
 * selected starts as false for every new entry.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TorraRex
{
    /// <summary>
    /// プレイヤー設定情報　アカウントclass
    /// </summary>
    [System.Serializable]
    public class SWAccount
    {
        public string id;
        public string password;
        public bool selected = false;

    }
    [JsonObject("swAccount")]
    public class SWAccountList
    {
        [JsonProperty("list")]
        public List<SWAccount> list;
    }
}
