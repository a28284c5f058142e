/*
 * Plain data for a numbered world teleporter: target world number, position, rotation, component
 * and object.
 */
using UnityEngine;

namespace TorraRex
{
    public class WorldTeleporterInfo
    {
        public int no;
        public int nextWorldNo;
        public Vector3 position;
        public Quaternion rotation;
        public WorldTeleporter teleporter;
        public GameObject gameObject;
    }

}
