/*
 * Moves the local player from input models handed over through IInputReceiver. ReceiveSWInputModel
 * picks one path per call: VR mode, then AR mode, otherwise PC or phone. The VR and AR paths first
 * snap the body's x, z and yaw to the tracked head, then keep the avatar child in place. Every
 * path passes a stick axis to ReceiveAxis and clicks to ReceiveClick. ReceiveAxis turns and walks
 * the body and drives the walk animation. Jumping through ReceiveFire is reached only on the PC or
 * phone path, and a click places the selected item on the floor.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using TorraRex.SWinput;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace TorraRex
{
    public class PlayerController : MonoBehaviour, SWinput.IInputReceiver
    {
        private Vector3 playerDefaultPosition;  //プレイヤーのデフォルトの位置
        private Quaternion playerDefaultRotation;   //プレイヤーのデフォルトの回転
        private Rigidbody playerRigidBody;                 //プレイヤーのRididBody

        private string targetTeleporterName;
        /// <summary>
        /// Upward force for the jump. It goes to AddForce in the default Force mode, so the speed
        /// it gives depends on the Rigidbody's mass.
        /// </summary>
        private float jumpPower = 250f;
        /// <summary>
        /// Set from the push until the landing wait ends, so a second press while airborne does
        /// nothing.
        /// </summary>
        private bool jumpFlag = false;

        /// <summary>
        /// Found once in Awake. The VR path needs a child with this name, because it detaches and
        /// reattaches it on every input.
        /// </summary>
        private Transform OVRCameraRig;
        /// <summary>
        /// Looked up lazily on the first VR input and then cached. VRMenuONOFF uses it, so it must
        /// run after that lookup.
        /// </summary>
        private Transform AllCanvas;
        private Transform avatar;
        private string uid;

        void Awake()
        {
            playerDefaultPosition = transform.localPosition;            // Unity内で設定したデフォルトの位置を取得
            playerDefaultRotation = transform.localRotation;            // Unity内で設定したデフォルトの回転することを取得
            playerRigidBody = GetComponent<Rigidbody>();                // Unity内で設定したRigidBodyを取得

            OVRCameraRig = transform.Find("OVRCameraRig");         //OVRCameraRigを取得
            uid = UserManager.GetMyUID().ToString();              //自分のUIDを取得
            // This is null while no child named by the UID exists yet, and the input handler keeps
            // looking for it.
            avatar = transform.Find(uid);                           //UIDからアバターを取得
        }

        //飛んで行った先のテレポーターの名前を変数に格納
        public void SetTargetTeleporterName(string name)
        {
            this.targetTeleporterName = name;
        }

        /// <summary>
        /// Returns the player to SpawnPointManager's pose. ReceiveAxis calls this when the body
        /// falls below y = -10.
        /// </summary>
        public void ResetPlayerTransform()
        {
            transform.localPosition = SpawnPointManager.Instance.GetSpawnPointPosition();
            transform.localRotation = SpawnPointManager.Instance.GetSpawnPointRotation();
        }

        //InputSystem発火時の処理　VR時LeftJoystick　PC・AR時DragJoystickの入力を受ける
        public void ReceiveSWInputModel(SWInputModel sWInputModel)  //受信メッセージ入力からの変換はSWinputManagerで処理
        {
            // The UID is re-read on every input, so the avatar lookup by name uses the current
            // one.
            uid = UserManager.GetMyUID().ToString();
            //VR接続時
            if (VRManager.Instance.GetVRMode())
            {
                if (AllCanvas == null)
                {
                    AllCanvas = transform.Find("ALLCanvas");
                }

                // Setting the parent to null keeps their world pose, so the rig and canvas stay
                // put while the body moves under them. Reattaching afterwards makes them follow
                // later walking.
                OVRCameraRig.transform.parent = null;
                AllCanvas.transform.parent = null;

                // Takes the head's x and z but keeps the body's own height. For example, head
                // (1.2, 1.6, -0.4) with the body at y 0 gives (1.2, 0, -0.4).
                transform.position = new Vector3(sWInputModel.OVRHeadPos.x, transform.position.y, sWInputModel.OVRHeadPos.z);

                Vector3 eulerOVRRot = sWInputModel.OVRHeadRot.eulerAngles;
                Vector3 eulerPlayerRot = transform.rotation.eulerAngles;
                // Only the head's yaw is copied; its pitch and roll are dropped so looking down
                // does not tilt the body.
                transform.rotation = Quaternion.Euler(eulerPlayerRot.x, eulerOVRRot.y, eulerPlayerRot.z);

                OVRCameraRig.transform.parent = transform;
                AllCanvas.transform.parent = transform;

                // Re-finds the avatar by UID and pins it 0.15 behind the body whenever it is
                // missing or has drifted; while it is still loading there is none to pin.
                if (avatar == null || avatar.transform.localPosition != new Vector3(0f, 0f, -0.15f))
                {
                    Debug.Log("InAvatarPos");
                    var _avatar = transform.Find(uid);
                    if (_avatar != null)
                    {
                        _avatar.transform.localPosition = new Vector3(0f,0f,-0.15f);
                    }
                    // A null result is stored as well, so the check runs again on the next input
                    // until the avatar appears.
                    avatar = _avatar;
                }

                // In VR the left thumbstick moves the body, and the left trigger clicks at the
                // laser position.
                ReceiveAxis(sWInputModel.OVRLThumbstick); //パーパスからVR時とPC時の処理を呼び分ける。

                if (sWInputModel.OVRTrigger_L)
                {
                    ReceiveClick(sWInputModel.OVRLaserPos);
                }

                //VR左コントローラYボタン
                if (sWInputModel.OVRButtonY)
                {
                    VRMenuONOFF(sWInputModel.OVRHeadRot, sWInputModel.OVRHeadPos);
                }

                // Returning here keeps VR input from also running the AR or PC handling.
                return;
            }

            //ARkit接続時
            if (ARkitManager.GetARmode())
            {
                // Without the xR object only the axis and click below are handled. The head pose
                // itself still comes from the model's OVRHead fields.
                if (ARkitManager.GetxR() != null)
                {
                    GameObject _xR = ARkitManager.GetxR();
                    _xR.transform.Find("AR Session Origin/AR Camera");

                    _xR.transform.parent = null;

                    transform.position = new Vector3(sWInputModel.OVRHeadPos.x, transform.position.y, sWInputModel.OVRHeadPos.z);


                    Vector3 eulerOVRRot = sWInputModel.OVRHeadRot.eulerAngles;
                    Vector3 eulerPlayerRot = transform.rotation.eulerAngles;
                    transform.rotation = Quaternion.Euler(eulerPlayerRot.x, eulerOVRRot.y, eulerPlayerRot.z);

                    _xR.transform.parent = transform;

                    if (avatar == null || avatar.transform.localPosition != new Vector3(0f, 0f, -0.15f))
                    {
                        Debug.Log("InAvatarPos");
                        var _avatar = transform.Find(uid);
                        if (_avatar != null)
                        {
                            _avatar.transform.localPosition = new Vector3(0f, 0f, -0.15f);
                        }
                        avatar = _avatar;
                    }
                }

                // AR uses the same axis and click fields as PC, but it has no jump.
                ReceiveAxis(sWInputModel.ReInputAxis); //パーパスからVR時とPC時の処理を呼び分ける。

                if (sWInputModel.UnityClick)
                {
                    ReceiveClick(sWInputModel.InputPosition);
                }

                return;
            }

            //PC時orスマホ時
            ReceiveAxis(sWInputModel.ReInputAxis); //パーパスからVR時とPC時の処理を呼び分ける。

            // The jump button is only read on this PC or phone path.
            if (sWInputModel.ReInputButtonX)
            {
                ReceiveFire();
            }

            if (sWInputModel.UnityClick)
            {
                ReceiveClick(sWInputModel.InputPosition);
            }
        }

        //VR時のメニュー表示onoff処理
        public void VRMenuONOFF(Quaternion qua, Vector3 pos)
        {
            // A visible menu is hidden. Otherwise the menu is placed at the head's x and z, keeps
            // its own height, takes the head's yaw, and then is shown.
            if (AllCanvas.gameObject.activeSelf)
            {
                AllCanvas.gameObject.SetActive(false);
                return;
            }

            //位置と角度を設定
            Vector3 eulerOVRRot = qua.eulerAngles;
            AllCanvas.transform.position = new Vector3(pos.x, AllCanvas.transform.position.y, pos.z);

            Vector3 eulerUIRot = AllCanvas.transform.rotation.eulerAngles;
            AllCanvas.transform.rotation = Quaternion.Euler(eulerUIRot.x, eulerOVRRot.y, eulerUIRot.z);

            // Adds 0.75 to z in the parent's space. With AllCanvas parented to the player, whose
            // yaw matches the head, this places the menu 0.75 ahead along the player's facing.
            AllCanvas.transform.localPosition = new Vector3(AllCanvas.transform.localPosition.x, AllCanvas.transform.localPosition.y, AllCanvas.transform.localPosition.z + 0.75f);

            AllCanvas.gameObject.SetActive(true);
        }

        //Input Action発火時に発火する処理 MoveActionのDrag Joystick　DUALShockの左だけ動く
        public void ReceiveAxis(Vector2 vec)
        {
            // At full stick, x turns 28 degrees per second and y walks 1.6 units per second along
            // the body's facing. For example, vec (0.5, 1) with deltaTime 0.02 turns 0.28 degrees
            // and moves 0.032.
            transform.Rotate(0, vec.x * 28 * Time.deltaTime, 0);
            Vector3 moveDirection = new Vector3(0, 0, vec.y);
            moveDirection = transform.TransformDirection(moveDirection);
            moveDirection *= 1.6f;
            transform.localPosition += moveDirection * Time.deltaTime;

            // TransformDirection keeps the length, so the speed sent is |vec.y| × 1.6 before time
            // scaling, and turning in place sends 0.
            AvatarController.Instance.PlayerWalkAnimation(moveDirection.magnitude);

            if (transform.position.y < -10)
            {
                ResetPlayerTransform();
            }
        }
        
        //Input Action発火時に発火する処理 JumpActionのスペースキー・DUALShockの○ボタンなど
        public async void ReceiveFire()
        {
            // The method is async void, so callers continue at once, and the flag alone keeps
            // jumps from overlapping.
            if (jumpFlag == false)
            {
                playerRigidBody.AddForce(0, jumpPower, 0);
                AvatarController.Instance.PlayerJumpAnimation(true);
                jumpFlag = true;

                // Waits until vertical velocity is about zero, checked each Update; this normally
                // means landing, also on a slope where it never becomes exactly zero, but can also
                // hold at the top of the arc, and the wait has no cancel token.
                await UniTask.WaitUntil(() => { return Mathf.Abs(playerRigidBody.velocity.y) < 0.01f; },
                    PlayerLoopTiming.Update, default(CancellationToken));
                // The animation and the flag are cleared only after the wait, so presses made in
                // between are ignored.
                AvatarController.Instance.PlayerJumpAnimation(false);
                jumpFlag = false;
            }
        }

        
        //Input Action発火時に発火する処理 ClickActionのマウスの左ボタン
        public void ReceiveClick(Vector3 vec)
        {
            Debug.Log("Player_ReceiveClick: " + vec);

            // Clicks in any other input mode are only logged.
            if (SWInputManager.GetInputMode() == InputMode.PUT_WORLD_ITEM)
            {
                PutNewObject(vec);
            }
        }

        //指定された位置に、現在選択しているアイテムを配置する
        void PutNewObject(Vector3 position)
        {
            RaycastHit[] hits;
            // The vector is treated as a screen position on Camera.main.
            Ray ray = Camera.main.ScreenPointToRay(position);
            // Only the Floor layer is hit by the 100-unit raycast.
            var mask = 1 << LayerMask.NameToLayer("Floor");
            hits = Physics.RaycastAll(ray.origin, ray.direction, 100f, mask);

            if (hits.Length == 0)  //レイヤー上に当たるパネルが１つもない
            {
                return;
            }

            // RaycastAll returns hits in no set order, so they are sorted nearest first to take
            // the closest floor point.
            System.Array.Sort(hits, (x, y) => x.distance.CompareTo(y.distance));

            var newPosition = hits[0].point;
            // Only the quaternion's x, y and z are passed on, not w; all three are 0 for identity.
            var newRotation = Quaternion.identity;

            // The item placed is whatever ItemManager reports as the current selection.
            WorldController.Instance.AddWorldItem(ItemManager.GetCurrentSelectItemId(),
                newPosition.x,
                newPosition.y,
                newPosition.z,
                newRotation.x,
                newRotation.y,
                newRotation.z);
        }
    }
}
