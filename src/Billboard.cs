/*
 * Turns the object each frame to copy the player camera's yaw while keeping its own pitch and
 * roll. The camera is found by absolute hierarchy path, and the lookup is retried each frame until
 * it succeeds.
 */
using UnityEngine;

namespace TorraRex
{
    public class Billboard : MonoBehaviour
    {
        //メインカメラの格納用
        private GameObject playerCamera;



        // Start is called before the first frame update
        void Start()
        {
            //ヒエラルキー上からカメラを探し格納
            CheckPlayerCamera();
        }

        // Update is called once per frame
        void Update()
        {
            if (playerCamera != null)
            {
                //オブジェクトの回転を取得
                Vector3 angle = this.transform.rotation.eulerAngles;
                Vector3 cameraAngle = playerCamera.transform.rotation.eulerAngles;

                //Y軸回転のみ
                angle.y = cameraAngle.y;
                //オブジェクトに回転を反映
                Quaternion rotation = Quaternion.Euler(angle);
                // For example, own angles (10, 0, 5) and camera yaw 90 give (10, 90, 5).
                this.transform.rotation = rotation;
            }
            else
            {
                CheckPlayerCamera();
            }

        }

        //ヒエラルキー上からカメラを探し格納
        public void CheckPlayerCamera()
        {
            playerCamera = GameObject.Find("/ROOT/Player/Player Camera");
        }



    }
}
