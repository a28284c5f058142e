/*
 * Item record with file identity, name, length and time, plus a thumbnail, a link, a type code and
 * a url.
 */
using System;
using Newtonsoft.Json;

namespace TorraRex
{
    public class Item
    {
        public int iid;
        public string fid;
        public string file_name;
        public int file_len;
        public DateTime file_time;
        public string thumb;
        public string link;
        public int item_type;
        public string url;
    }
}
