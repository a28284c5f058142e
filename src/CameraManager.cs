/*
 * Groups scene camera operations on a singleton. It shows or hides the main camera object and
 * sizes and places the map camera's viewport. It switches input between moving the map and moving
 * the player, and it copies a scene lens flare's atlas onto the main camera's flare batch. It also
 * moves the player camera between first-person and third-person offsets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// シーンに依存する機能をここにまとめていく

namespace TorraRex {
    public class CameraManager : SingletonMonoBehaviour<CameraManager> {

        [SerializeField] private GameObject mainCamera;

        [SerializeField] private Camera playerCamera;
        [SerializeField] private Camera mapCamera;

        [SerializeField] private ProFlareBatch mainCameraProFlareBatch;

        public void ShowMainCamera() {
            mainCamera.SetActive(true);
        }

        public void HideMainCamera() {
            mainCamera.SetActive(false);
        }

        public void SetMapCameraHeight(Slider slider) {
            // Orthographic size is half the visible height, so larger slider values show more of
            // the map.
            mapCamera.orthographicSize = slider.value;
        }

        public void SetMapCameraRect(float x, float y, float width, float height) {
            // Values are normalized viewport fractions, e.g. (0.7, 0.7, 0.3, 0.3) puts the map in
            // the top-right corner at 30 percent size.
            mapCamera.rect = new Rect(x, y, width, height);
        }


        // サイドメニュー「マップ」→「移動」
        // マップカメラを動かすモード
        public void OnClickMapMoveToggle(Toggle toggle) {
            if (toggle.isOn) {
                StartMapCameraMoveMode();
            }
            else {
                EndMapCameraMoveMode();
            }
        }

        public void StartMapCameraMoveMode() {
            SWInputManager.SetInputMode(InputMode.MAP_MOVE);
        }

        public void EndMapCameraMoveMode() {
            SWInputManager.SetInputMode(InputMode.PLAYER_MOVE);

            // Runs after input returns to player movement and recenters the map camera.
            ResetMapCameraPosition();
        }

        private void ResetMapCameraPosition() {
            var v = mapCamera.transform.localPosition;
            // Only x and z are zeroed, so the map camera keeps its height.
            v.x = 0;
            v.z = 0;
            mapCamera.transform.localPosition = v;
        }


        //LensFlare setting
        public void SetSceneLensFlareAtlas() {
            // Uses the first ProFlare found; with none in the scene the batch keeps its current
            // atlas.
            var flare = GameObject.FindObjectOfType(typeof(ProFlare)) as ProFlare;
            if (flare != null) {
                mainCameraProFlareBatch._atlas = flare._Atlas;
                // Refreshes the batch so the newly assigned atlas takes effect.
                mainCameraProFlareBatch.ForceRefresh();
            }
        }

        //-------------------
        //  Player Camera
        //-------------------
        public void ChangeFirstPersonCamera() {
            // Sets the local position, so the offset is relative to the camera's parent.
            playerCamera.transform.localPosition = PlayerCameraPosition.FIRST_PERSON;
        }

        public void ChangeThirdPersonCamera() {
            playerCamera.transform.localPosition = PlayerCameraPosition.THIRD_PERSON;
        }



    }
}
