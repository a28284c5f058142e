/*
 * Scene marker that gives callers a next world number set in the inspector, plus its own world
 * position and rotation.
 */
using UnityEngine;

namespace TorraRex
{
    public class WorldTeleporter : MonoBehaviour
    {
        [SerializeField]
        private int nextWorldNo;

        public int GetNextWorldNo() => nextWorldNo;

        public Vector3 GetTeleporterPosition() => transform.position;

        public Quaternion GetTeleporterRotation() => transform.rotation;
    }
}
