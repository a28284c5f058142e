/*
 * Holds one integer size for each platform key: win, mac, android and ios.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    /// <summary>
    /// アバターなどの容量クラス
    /// </summary>
    public class AssetFileSize
    {
        public int win;
        public int mac;
        public int android;
        public int ios;
    }
}
