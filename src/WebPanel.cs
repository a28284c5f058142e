/*
 * Scene marker that holds a url set in the inspector. In the editor it draws a thin 1 by 1 white
 * plate raised 0.5, plus a red 2-unit ray along local forward.
 */
using UnityEngine;

namespace TorraRex
{
    public class WebPanel : MonoBehaviour
    {
        public string url;

        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 1f, 1f, 0.7f);
            Vector3 rayOffset = new Vector3(0f, 0.5f, 0f);
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(Vector3.zero + rayOffset, new Vector3(1f, 1f, 0.01f));
            Gizmos.color = new Color(1f, 0, 0, 0.7f);
            Gizmos.DrawRay(Vector3.zero + rayOffset, Vector3.forward * 2);
        }
    }
}
