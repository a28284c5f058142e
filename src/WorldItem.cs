/*
 * Placed item record with the same file, thumbnail, link, type and url fields as Item, plus wiid
 * and the six float fields x, y, z, rx, ry and rz.
 */
using System;
using Newtonsoft.Json;

namespace TorraRex
{
    public class WorldItem
    {
        public int wiid;
        public int iid;
        public float x;
        public float y;
        public float z;
        public float rx;
        public float ry;
        public float rz;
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
