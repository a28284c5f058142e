/*
 * Holds one path string for each platform key (win, mac, android and ios), one field each.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// アバターなどの各プラットフォームごとファイルPathクラス
    /// </summary>
    public class AssetPlatform
    {
        public string win;
        public string mac;
        public string android;
        public string ios;
    }
}
