/*
 * Each frame, takes the shared input model from SWInputManager, swaps in the VR model and the
 * headset camera pose when VR mode is on, and overrides head pose with the ARKit values when AR
 * mode is on. The result goes to the Player's IInputReceiver only in move or item-placing modes.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Serialization;


/*-----
各シーンに存在するInputReceiverにInputPolling.csで生成したSWInputModelを渡すクラス
各シーンにInputReceiver型のコンポーネントを付与したオブジェクトが存在する前提で動くように実装しています。
-----*/

namespace TorraRex.SWinput
{
    public class SWInputController : MonoBehaviour
    {
        private Transform player;
        private Transform CenterEyeAnchor;

        void Start()
        {
            // Needs a root object named Main with a child Player carrying an IInputReceiver; the
            // receiver is looked up once here, not per frame.
            player = GameObject.Find("Main").transform.Find("Player");
            CenterEyeAnchor = player.transform.Find("OVRCameraRig/TrackingSpace/CenterEyeAnchor");

            IInputReceiver playerreceiver = player.GetComponent<IInputReceiver>();

            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    SWInputModel sWInputModel = SWInputManager.sWInputModel;
                    if (VRManager.Instance.GetVRMode()) {
                        sWInputModel = VRManager.Instance.GetVRSWInputModel(sWInputModel);

                        sWInputModel.OVRHeadPos = CenterEyeAnchor.position;
                        sWInputModel.OVRHeadRot = CenterEyeAnchor.rotation;
                    }

                    // Checked after VR, so the AR head pose wins when both modes are on; without
                    // VR, these writes land on SWInputManager's own model object.
                    if (ARkitManager.GetARmode())
                    {
                        sWInputModel.OVRHeadPos = ARkitManager.sWInputModel.OVRHeadPos;
                        sWInputModel.OVRHeadRot = ARkitManager.sWInputModel.OVRHeadRot;
                    }

                    if (SWInputManager.GetInputMode() == InputMode.PLAYER_MOVE || SWInputManager.GetInputMode() == InputMode.PUT_WORLD_ITEM)
                    {
                        playerreceiver.ReceiveSWInputModel(sWInputModel);
                    }

                });
        }
    }
}
