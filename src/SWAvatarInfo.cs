/*
 * Groups an avatar component, its object and its Animator with the current animation, avatar id
 * and status string.
 */
using UnityEngine;

namespace TorraRex
{
    public class SWAvatarInfo
    {
        public SWAvatar avatar;
        public GameObject avatarObject;
        public Animator animator;

        public string currentAnimation;

        public string currentAvatarId;

        public string avatarStatus;
    }
}
