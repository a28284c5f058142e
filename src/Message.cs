/*
 * Message record holding the text, the sender's uid and name, and c_time kept as a string.
 */
using Newtonsoft.Json;

namespace TorraRex
{
    public class Message
    {
        public string msg;
        public int uid;
        public string user_name;
        public string c_time;
    }
}
