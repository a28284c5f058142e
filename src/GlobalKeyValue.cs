/*
 * Entry addressed by three string keys, key1 to key3, that holds a string value.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    public class GlobalKeyValue
    {
        public string key1;
        public string key2;
        public string key3;
        public string value;
    }
}
