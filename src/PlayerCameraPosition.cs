/*
 * Fixed camera offsets: the third-person offset is 1.84 up and -2.48 on z, and the first-person
 * offset is 1.5 up.
 */
using UnityEngine;

namespace TorraRex
{
    public class PlayerCameraPosition
    {
        public static readonly Vector3 THIRD_PERSON = new Vector3(0.0f, 1.84f, -2.48f);
        public static readonly Vector3 FIRST_PERSON = new Vector3(0.0f, 1.5f, 0.0f);
    }
}
