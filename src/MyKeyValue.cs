/*
 * Entry addressed by two string keys, key1 and key2, that holds a string value.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    public class MyKeyValue
    {
        public string key1;
        public string key2;
        public string value;
    }

}
