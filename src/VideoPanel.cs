/*
 * Scene marker that carries video settings set in the inspector: url, autoplay, loop, and an
 * optional chroma key. The key defaults to pure green with hue range 0.1 and saturation and
 * brightness ranges 0.5. In the editor it draws a thin 1 by 1 white plate raised 0.5, with a red
 * 2-unit ray along local forward.
 */
using UnityEngine;

namespace TorraRex
{
    public class VideoPanel : MonoBehaviour
    {
        public string url;
        public bool autoPlay;
        public bool loop;

        [Header("Chroma Key")]
        public bool chromaKey;
        public Color chromaKeyColor = new Color(0f, 1f, 0f);
        public float chromaKeyHueRange = 0.1f;
        public float chromaKeySaturationRang = 0.5f;
        public float chromaKeyBrightnessRange = 0.5f;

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
