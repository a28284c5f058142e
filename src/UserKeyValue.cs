/*
 * Entry for one uid, addressed by key1 and key2, that holds a string value.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    public class UserKeyValue
    {
        public int uid;
        public string key1;
        public string key2;
        public string value;
    }
}
