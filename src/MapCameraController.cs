/*
 * Moves the map camera with the Vertical and Horizontal input axes, only while the input mode is
 * MAP_MOVE.
 */
using UnityEngine;

namespace TorraRex
{
    public class MapCameraController : MonoBehaviour
    {
        void Update()
        {
            // マップカメラ操作
            if (SWInputManager.GetInputMode() == InputMode.MAP_MOVE)
            {
                //前後左右移動
                float v = Input.GetAxis("Vertical");
                // Vertical input moves along the camera's local Y axis and Horizontal along its
                // local X axis; TransformDirection turns each into a world-space direction.
                Vector3 vec = new Vector3(0, v, 0);
                vec = transform.TransformDirection(vec);
                vec *= 10.0f;
                // 10 units per second at any frame rate.
                transform.localPosition += vec * Time.deltaTime;

                float h = Input.GetAxis("Horizontal");
                vec = new Vector3(h, 0, 0);
                vec = transform.TransformDirection(vec);
                vec *= 10.0f;
                transform.localPosition += vec * Time.deltaTime;
            }
        }
    }
}
