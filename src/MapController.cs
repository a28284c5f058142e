/*
 * Resizes the map camera view through CameraManager with three fixed presets, one for each button.
 */
using UnityEngine;

namespace TorraRex
{
    public class MapController : MonoBehaviour
    {
        //ボタンを押したらサイズを少し小さく
        public void OnClickSButton()
        {
            CameraManager.Instance.SetMapCameraRect(0.01f, 0.67f, 0.3f, 0.3f);
        }

        //ボタンを押したらサイズを半分に
        public void OnClickMButton()
        {
            CameraManager.Instance.SetMapCameraRect(0.2f, 0.2f, 0.6f, 0.6f);
        }

        //ボタンを押したら大きく
        public void OnClickLButton()
        {
            // The largest preset passes 0, 0, 1 and 1 as its four values.
            CameraManager.Instance.SetMapCameraRect(0.0f, 0.0f, 1.0f, 1.0f);
        }
    }
}
