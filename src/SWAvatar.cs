/*
 * Controls one avatar object in a world. It shows the user's name tag and icon, and turns the name
 * tag into a button that opens the profile blocks. For the local user only, it polls the transform
 * every 0.1 seconds in player-move mode and sends any position, rotation or scale change to the
 * server with this avatar's uid and worldId. ChangePosition, ChangeRotation and ChangeScale apply
 * incoming values only while the component is enabled. The chroma key methods swap the model body
 * for a video player whose screen material takes the user's key settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RenderHeads.Media.AVProVideo;
using UniRx;
using TorraRex.Img;
using TorraRex.UI;

namespace TorraRex
{
    public class SWAvatar : MonoBehaviour
    {
        private Text statusText;
        private Text nameText;
        private Text companyText;
        private MediaPlayer mediaPlayer;

        /// <summary>
        /// Compared with UserManager.GetMyUID to decide whether this avatar's transform is
        /// reported; also used to fetch the user's record for the icon and chroma key.
        /// </summary>
        private int uid;
        private string status;
        private string userName;
        private string companyName;
        private int worldId;
        /// <summary>
        /// Seconds since the last poll; Update resets it to 0 once it reaches timeOut.
        /// </summary>
        private float time = 0;

        /// <summary>
        /// Last reported or applied transform values; the Check methods send a change only when one
        /// component differs from these.
        /// </summary>
        private Vector3 oldPosition;
        private Vector3 oldRotation;
        private Vector3 oldScale;

        /// <summary>
        /// Mirrors the enabled state; name changes and incoming transform changes take effect only
        /// while this is true.
        /// </summary>
        private bool isEnable = false;

        /// <summary>
        /// Looks up children by fixed path names, so renaming them in the hierarchy makes Find
        /// return null and GetComponent throw. Stores the starting transform as the last known
        /// values, with oldRotation keeping the quaternion's x, y and z.
        /// </summary>
        private void Awake()
        {
            nameText = transform.Find("Canvas/Text - Name").GetComponent<Text>();
            mediaPlayer = transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
            oldPosition = transform.localPosition;
            oldRotation = new Vector3(transform.rotation.x, transform.rotation.y, transform.rotation.z);
            oldScale = transform.localScale;
        }

        private void OnEnable()
        {
            isEnable = true;
            // Applies a name that was set while the object was disabled.
            nameText.text = userName;
            Button button = transform.Find("Canvas/Button").GetComponent<Button>();
            // Clicking the name tag button requests this user's profile data and shows the prof
            // and profUI blocks. The listener of an earlier enable is removed first.
            button.onClick.RemoveAllListeners();
            // The lambda reads the uid field when clicked, so a later SetUid changes whose profile
            // is requested.
            button.onClick.AddListener(() =>
            {
                Debug.Log("button.onClick.AddListener");
                CommunicationManager.Instance.GetPfData(uid);
                GameObject profBlock = WindowManager.GetBlock("prof");
                GameObject profUIBlock = WindowManager.GetBlock("profUI");
                profBlock.SetActive(true);
                profUIBlock.SetActive(true);
            });
            //テクスチャ取得ここから

            Observable.NextFrame().Subscribe(async (_) =>
            {
                // This runs one frame after enabling, so it uses the uid set by then. Guests get
                // the bundled image/icon texture on the name tag only. Other users get their icon
                // fetched by icon id and icon_time, applied to both the name tag and the map icon.
                if (!UserManager.IsGuestUser(uid))
                {
                    User user = WorldManager.GetWorldUserInfo(uid);
                    Debug.Log("icon_time: " + user.icon_time);
                    Texture2D iconTexture = await ImageManager.GetTexture2D(user.icon, user.icon_time);
                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner (Vector2.zero).
                    Sprite _iconSprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), Vector2.zero);
                    transform.Find("Canvas/IconImage/Mask/Image").GetComponent<Image>().sprite = _iconSprite;
                    transform.Find("CanvasMapIcon/Mask/Image").GetComponent<SVGImage>().sprite = _iconSprite;
                }
                else
                {
                    Texture2D iconTexture = Resources.Load("image/icon") as Texture2D;
                    Sprite _iconSprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), Vector2.zero);
                    transform.Find("Canvas/IconImage/Mask/Image").GetComponent<Image>().sprite = _iconSprite;

                }
            });
        }
        private void OnDisable()
        {
            isEnable = false;
        }
        private float timeOut = 0.1f;
        /// <summary>
        /// With timeOut at 0.1 and 60 frames per second, time reaches 0.1 after about 6 frames; the
        /// checks then run and time restarts at 0. The timer resets in every input mode, but only
        /// PLAYER_MOVE runs the checks.
        /// </summary>
        void Update()
        {
            //一定時間ごとに更新するアップデート
            time += Time.deltaTime;
            if (time < timeOut)
            {
            }
            else
            {
                if (SWInputManager.GetInputMode() == InputMode.PLAYER_MOVE)
                {
                    CheckPosition();
                    CheckRotation();
                    CheckScale();
                }
                time = 0f;
            }
        }
        /// <summary>
        /// Stores the name even while disabled; the tag shows it now only if enabled, otherwise
        /// OnEnable applies it later.
        /// </summary>
        public void SetUserName(string name)
        {
            userName = name;
            ShowAvatarNameTag();
        }
        public void SetUid(int id)
        {
            uid = id;
            ShowAvatarNameTag();
        }
        public void ShowAvatarNameTag()
        {
            if (isEnable)
            {
                nameText.text = userName;
            }
        }
        /// <summary>
        /// worldId is sent with every position, rotation and scale report.
        /// </summary>
        public void SetWorldId(int id)
        {
            worldId = id;
        }

        public void OnClickMapUserIcon()
        {
            Debug.Log("OnClickMapUserIcon: " + userName);

        }

        #region 位置・回転・スケール変更関係
        /// <summary>
        /// アバターの位置の変更を行います。
        /// </summary>
        public void ChangePosition(float x, float y, float z)
        {
            // While disabled, the value is dropped rather than stored, so it is not applied when
            // the object is enabled again.
            if (isEnable)
            {
                gameObject.transform.localPosition = new Vector3(x, y, z);
                oldPosition = gameObject.transform.localPosition;
            }
        }

        /// <summary>
        /// アバターの回転の変更を行います。
        /// </summary>
        public void ChangeRotation(float x, float y, float z)
        {
            if (isEnable)
            {
                gameObject.transform.localRotation = Quaternion.Euler(x, y, z);
                oldRotation = new Vector3(x, y, z);
            }
        }

        /// <summary>
        /// アバターのスケールの変更を行います。
        /// </summary>
        public void ChangeScale(float x, float y, float z)
        {
            if (isEnable)
            {
                gameObject.transform.localScale = new Vector3(x, y, z);
                oldScale = gameObject.transform.localScale;
            }
        }
        #endregion

        #region クロマキー
        /// <summary>
        /// アバターのクロマキー開始
        /// </summary>
        public void StartAvatarChromaKey()
        {
            // The video starts only when the user has a chroma key with a non-empty url; otherwise
            // the model stays visible and nothing changes.
            User user = WorldManager.GetWorldUserInfo(uid);
            if (user.chromaKey != null && user.chromaKey.url != null && user.chromaKey.url != "")
            {
                HideModel();
                mediaPlayer.gameObject.SetActive(true);
                // AbsolutePathOrURL opens the url as given, whether it is a local path or a web
                // address.
                mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, user.chromaKey.url, true);
            };
        }

        /// <summary>
        /// アバターのクロマキー停止
        /// </summary>
        public void StopAvatarChromaKey()
        {
            // Stops and hides the player and shows the body, even when no video was started.
            mediaPlayer.Stop();
            mediaPlayer.gameObject.SetActive(false);
            ShowModel();
        }

        /// <summary>
        /// アバタークロマキー設定
        /// </summary>
        public void SetAvatarChromaKeyValue()
        {
            // col starts as green and is replaced by the result of parsing the chroma key's color
            // string.
            Color col = Color.green;
            User user = WorldManager.GetWorldUserInfo(uid);
            if (user != null)
            {
                // Renderer.material gives this renderer its own material instance, so the key
                // settings affect only this avatar's screen.
                Material material = mediaPlayer.transform.Find("VideoScreen").GetComponent<Renderer>().material;
                if (user.chromaKey != null)
                {
                    ColorUtility.TryParseHtmlString(user.chromaKey.col, out col);
                    material.SetColor("_ChromaKeyColor", col);
                    material.SetFloat("_ChromaKeyHueRange", user.chromaKey.hue);
                    material.SetFloat("_ChromaKeySaturationRange", user.chromaKey.sat);
                    material.SetFloat("_ChromaKeyBrightnessRange", user.chromaKey.bri);
                }
            }
        }
        #endregion

        #region private func
        /// <summary>
        /// 位置の変更を取得
        /// </summary>
        private void CheckPosition()
        {
            if (isEnable)
            {
                // Position is read from the parent. Example: the last value is (0, 0, 0) and the
                // parent is now at (0, 0, 1.5); a component differs, so (0, 0, 1.5) is sent and
                // becomes the last value.
                Vector3 newPos = transform.parent.localPosition;
                if (uid == UserManager.GetMyUID())
                {
                    if (oldPosition.x != newPos.x || oldPosition.y != newPos.y || oldPosition.z != newPos.z)
                    {
                        CommunicationManager.Instance.ChangePosition(uid, worldId, newPos.x, newPos.y, newPos.z);
                        oldPosition = transform.parent.localPosition;
                    }
                }
            }
        }

        /// <summary>
        /// 回転の変更を取得
        /// </summary>
        private void CheckRotation()
        {
            if (isEnable)
            {
                Quaternion qnew = transform.parent.localRotation;
                if (uid == UserManager.GetMyUID())
                {
                    // A change is detected from the parent's local quaternion x, y and z, but the
                    // values sent are this object's world Euler angles in degrees. The stored
                    // values are then this object's world quaternion x, y and z.
                    if (oldRotation.x != qnew.x || oldRotation.y != qnew.y || oldRotation.z != qnew.z)
                    {
                        float newX = transform.eulerAngles.x;
                        float newY = transform.eulerAngles.y;
                        float newZ = transform.eulerAngles.z;
                        CommunicationManager.Instance.ChangeRotation(uid, worldId, newX, newY, newZ);
                        oldRotation = new Vector3(transform.rotation.x, transform.rotation.y, transform.rotation.z);
                    }
                }
            }
        }

        /// <summary>
        ///スケールの変更を取得
        /// </summary>
        private void CheckScale()
        {
            if (isEnable)
            {
                // Unlike position and rotation, scale is read from this object itself rather than
                // from its parent.
                Vector3 snew = transform.localScale;
                if (uid == UserManager.GetMyUID())
                {
                    if (oldScale.x != snew.x || oldScale.y != snew.y || oldScale.z != snew.z)
                    {
                        CommunicationManager.Instance.ChangeScale(uid, worldId, snew.x, snew.y, snew.z);
                        oldScale = transform.localScale;
                    }
                }
            }
        }
        /// <summary>
        /// modelのボディを表示するメソッド
        /// </summary>
        public void ShowModel()
        {
            // Model/Body is looked up again on each call rather than cached.
            GameObject body = transform.Find("Model/Body").gameObject;
            if (body != null)
            {
                body.SetActive(true);
            }
        }

        /// <summary>
        /// modelのボディを非表示にするメソッド
        /// </summary>
        public void HideModel()
        {
            GameObject body = transform.Find("Model/Body").gameObject;
            if (body != null)
            {
                body.SetActive(false);
            }
        }
        #endregion
    }

}
