/*
 * Scene marker that gives callers a name set in the inspector and its own world position and
 * rotation.
 */
using UnityEngine;

namespace TorraRex
{
    public class Teleporter : MonoBehaviour
    {
        [SerializeField]
        private string teleporterName;

        /// <summary>
        /// In the editor it draws a translucent blue unit cube raised 0.5, so the cube's base sits
        /// on the origin, plus a red 2-unit ray along local forward. The gizmo matrix makes both
        /// follow the object's transform.
        /// </summary>
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(0f, 0f, 1f, 0.7f);
            Vector3 rayOffset = new Vector3(0f, 0.5f, 0f);
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(Vector3.zero + rayOffset, new Vector3(1f, 1f, 1f));
            Gizmos.color = new Color(1f, 0, 0, 0.7f);
            Gizmos.DrawRay(Vector3.zero + rayOffset, Vector3.forward * 2);
        }

        public string GetTeleporterName() => teleporterName;

        public Vector3 GetTeleporterPosition() => transform.position;

        public Quaternion GetTeleporterRotation() => transform.rotation;
    }
}
