using UnityEngine;

namespace TorraRex
{
    /// <summary>
    /// Scene marker for where the player arrives in a world.
    /// </summary>
    public class SpawnPoint : MonoBehaviour
    {
        public Vector3 GetSpawnPointPosition() => transform.position;

        public Quaternion GetSpawnPointRotation() => transform.rotation;
    }
}
