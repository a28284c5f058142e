/*
 * Avatar record that pairs per-platform files and change times with a name, a thumbnail and its
 * time, and an is_sel value.
 */
using System;

namespace TorraRex
{
    public class AvatarModelInfo
    {
        public string aid;
        public string avatar_name;
        public AssetPlatform avatar_file;
        public AssetChangeDateTime avatar_time;
        public string thumb;
        public DateTime thumb_time;
        public int is_sel;
    }
}
