/*
 * In the editor it draws a white sphere of radius 1, centered one unit above
 * transform.localPosition, without setting a gizmo matrix.
 */
using UnityEngine;

namespace TorraRex
{
    public class WorldCloud : MonoBehaviour
    {
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 1f, 1f, 0.7f);
            Vector3 position = transform.localPosition;
            position.y += 1;
            Gizmos.DrawSphere(position, 1);
        }
    }
}
