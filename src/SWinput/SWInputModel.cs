/*
 * Plain mutable holder of one frame's input: movement axes, button and key states, click position,
 * and head and laser poses, shared by reference between input sources and receivers.
 */
using UnityEngine;

namespace TorraRex.SWinput
{
    public class SWInputModel
    {
        public Vector2 ReInputAxis;
        public bool ReInputButtonX;

        public bool keyboardSpace;

        public Vector2 OVRLThumbstick;
        public bool OVRButtonX;
        public bool OVRButtonY;

        public bool UnityClick;
        public Vector3 InputPosition;

        public bool OVRTrigger_L;

        public Vector3 OVRHeadPos;
        public Quaternion OVRHeadRot;

        public Vector3 OVRLaserPos;

    }
}
