/*
 * Entry addressed by key1 and key2 with a string value, shaped like MyKeyValue.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    public class WorldKeyValue
    {

        public string key1;
        public string key2;
        public string value;

    }
}
