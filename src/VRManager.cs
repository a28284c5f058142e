/*
 * Switches the app between desktop and headset mode through XR management and samples
 * left-controller input while in headset mode. StartXR runs InitializeXR as a coroutine: it starts
 * the XR loader and subsystems. When a device is active, it then swaps the desktop cameras and
 * event systems for the VR camera and UI helpers, finds the pointer sphere and sets vrMode. While
 * vrMode is on, the per-frame subscription in Start rebuilds sWInputModel from the controller, and
 * GetVRSWInputModel copies that snapshot into a caller's model together with the sphere position.
 * StopXR undoes the switch through DeinitializeXR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.XR.Management;
using TorraRex.SWinput;

namespace TorraRex
{
    public class VRManager : SingletonMonoBehaviour<VRManager>
    {
        [SerializeField]
        private GameObject playerCamera;
        [SerializeField]
        private GameObject mapCamera;
        [SerializeField]
        private GameObject mapIconCamera;
        [SerializeField]
        private GameObject vrCamera;
        [SerializeField]
        private GameObject uiHelpers;
        [SerializeField]
        private GameObject unityEventSystem;
        [SerializeField]
        private GameObject rewiredEventSystem;

        /// <summary>
        /// The latest controller snapshot, replaced every frame in VR mode; outside VR it keeps
        /// whatever it last held.
        /// </summary>
        public SWInputModel sWInputModel = new SWInputModel();

        public bool vrMode = false;

        /// <summary>
        /// Assigned only when InitializeXR finds an active device; until then GetSpherePos, and
        /// with it GetVRSWInputModel, throws NullReferenceException.
        /// </summary>
        private GameObject Sphere;

        void Start()
        {
            // フレーム毎の処理
            this.UpdateAsObservable().
                Subscribe(_ =>
                {
                    // A new model each frame keeps each button flag true only in the frame its
                    // button went down, because GetDown reports that frame alone.
                    SWInputModel val = new SWInputModel();

                    // VR機器が起動中
                    if(vrMode)
                    {
                        val.OVRLThumbstick = OVRInput.Get(OVRInput.RawAxis2D.LThumbstick); // 左コントローラのサムスティック
                        if (OVRInput.GetDown(OVRInput.RawButton.X))
                        {
                            val.OVRButtonX = true;
                        }
                        if (OVRInput.GetDown(OVRInput.RawButton.Y))
                        {
                            val.OVRButtonY = true;
                        }
                        if (OVRInput.GetDown(OVRInput.RawButton.LIndexTrigger))
                        {
                            val.OVRTrigger_L = true;
                        }

                        sWInputModel = val;
                    }
                });
        }

        // VR機器用の入力をコピーする
        public SWInputModel GetVRSWInputModel(SWInputModel val)
        {
            val.OVRLThumbstick = sWInputModel.OVRLThumbstick;
            val.OVRTrigger_L = sWInputModel.OVRTrigger_L;
            val.OVRButtonX = sWInputModel.OVRButtonX;
            val.OVRButtonY = sWInputModel.OVRButtonY;

            val.OVRLaserPos = GetSpherePos();

            return val;
        }

        // ＶＲ機器が接続されているかチェックする
        public bool CheckXR()
        {
            return XRSettings.isDeviceActive;
        }

        // VR機器を初期化する
        public IEnumerator InitializeXR()
        {
            // Waits for the loader to finish initializing before activeLoader is checked;
            // activeLoader stays null when no loader could start.
            yield return XRGeneralSettings.Instance.
                Manager.InitializeLoader();

            if (XRGeneralSettings.Instance.Manager.activeLoader == null)
            {
                Debug.LogError("XR の初期化に失敗しました");
            }
            else
            {
                Debug.Log("XR を開始しました");

                XRGeneralSettings.Instance.Manager.StartSubsystems();

                if (XRSettings.isDeviceActive)
                {
                    playerCamera.SetActive(false);
                    mapCamera.SetActive(false);
                    mapIconCamera.SetActive(false);
                    vrCamera.SetActive(true);

                    // Both desktop event systems go off while uiHelpers comes on, and
                    // DeinitializeXR turns them back on.
                    unityEventSystem.SetActive(false);
                    rewiredEventSystem.SetActive(false);

                    uiHelpers.SetActive(true);
                    Sphere = uiHelpers.transform.Find("Sphere").gameObject;

                    // Anti Aliasingを切る
                    OVRManager.instance.useRecommendedMSAALevel = false;

                    vrMode = true;
                }
                else
                {
                    // エラー表示の必要はなし
                    Debug.Log("VR機器はありません");
                }
            }
        }

        // VR機器を終了させる
        private void DeinitializeXR()
        {
            // Teardown runs only after a completed initialization; the desktop cameras are
            // restored even if no device was active, once the subsystems are stopped and the
            // loader is unloaded.
            if (XRGeneralSettings.Instance.Manager.isInitializationComplete)
            {
                Debug.Log("XR を停止しました");

                if (XRSettings.isDeviceActive)
                {
                    uiHelpers.SetActive(false);
                    unityEventSystem.SetActive(true);
                    rewiredEventSystem.SetActive(true);

                    vrCamera.SetActive(false);

                    vrMode = false;
                }

                XRGeneralSettings.Instance.Manager.StopSubsystems();
                XRGeneralSettings.Instance.Manager.DeinitializeLoader();

                playerCamera.SetActive(true);
                mapCamera.SetActive(true);
                mapIconCamera.SetActive(true);

                // アスペクト比を戻す
                Camera.main.ResetAspect();
            }
            else
            {
                Debug.Log("XR は初期化されていません");
            }
        }

        // VRを開始する
        public void StartXR()
        {
            // Started by name, so the string has to match the coroutine method's name exactly.
            StartCoroutine("InitializeXR");
        }

        // VRを終了する
        public void StopXR()
        {
            DeinitializeXR();
        }

        // VRモードか取得する
        public bool GetVRMode()
        {
            return vrMode;
        }

        public Vector3 GetSpherePos()
        {
            return Sphere.transform.position;
        }
    }
}
