using UnityEngine;

namespace TorraRex.UI
{
    /// <summary>
    /// On the VR window prefab: puts the window in front of the headset's view, facing it.
    /// </summary>
    public class VRUISetPosition : MonoBehaviour
    {
        [SerializeField]
        private float distance = 1f;

        public void SetPosition()
        {
            Transform eye = GameObject.Find("Player").transform.Find("OVRCameraRig/TrackingSpace/CenterEyeAnchor");
            transform.position = eye.position + eye.forward * distance;
            transform.rotation = eye.rotation;
        }
    }
}
