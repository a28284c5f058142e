/*
 * World record with its id, name, per-platform file paths, change times and sizes, and a thumbnail
 * with its time.
 */
using System;

namespace TorraRex
{
    public class World
    {
        public int wid;
        public string world_name;
        public AssetPlatform world_file;
        public AssetChangeDateTime world_time;
        public AssetFileSize world_len;
        public string world_thumb;
        public DateTime world_thumb_time;
    }
}
