/*
 * Plain data holding a numbered spawn point's position, rotation, component and object.
 */
using UnityEngine;

namespace TorraRex
{
    public class SpawnPointInfo
    {
        public int no;
        public Vector3 position;
        public Quaternion rotation;
        public SpawnPoint spawnpoint;
        public GameObject gameObject;
    }
}
