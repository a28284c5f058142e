/*
 * Plain record with two float values, two names and a DateTime, all exposed as auto-properties.
 */
using System;

namespace TorraRex
{
    public class BcCrestInfo
    {
        public float ToUid { get; set; }
        public float Authed { get; set; }
        public string UserName { get; set; }
        public string CoName { get; set; }
        public DateTime CTime { get; set; }
    }
}
