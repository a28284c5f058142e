/*
 * Drives the login screen. At start it builds the Login window and reads the last saved uid. It
 * then sends either a mail and password login or a guest login through the shared
 * CommunicationManager, and shows a connecting alert. Login failures come back through a static
 * event that this component subscribes to only while enabled. The handler replaces the center
 * message with an error popup and rebuilds the Login window.
 */
using UnityEngine;
using UnityEngine.UI;
using TorraRex.UI;

namespace TorraRex
{
    public class Login : MonoBehaviour
    {
        [SerializeField]
        private InputField mailAddress;
        [SerializeField]
        private InputField password;
        [SerializeField]
        private InputField userName;

        /// <summary>
        /// Holds the uid last saved in PlayerPrefs, or -1 when none has been stored; the guest
        /// login sends it unchanged.
        /// </summary>
        private int uid;
        // Start is called before the first frame update
        void Start()
        {
            WindowController.Create("Login");
            uid = PlayerPrefs.GetInt("uid", -1);
            Debug.Log("前回のuid：" + uid);
        }
        #region Event
        private void OnEnable()
        {
            // The event is static, so OnDisable must remove the handler; otherwise a disabled or
            // destroyed Login would still receive login errors.
            CommunicationManager.OnErrorLoginEventHandler += OnErrorLogin;
        }

        private void OnDisable()
        {
            CommunicationManager.OnErrorLoginEventHandler -= OnErrorLogin;
        }

        #endregion

        #region OnClickEvent
        /// <summary>
        /// ログインボタン押下時のイベント
        /// </summary>
        public void OnClickLoginButton()
        {
            // Both fields must be non-empty; otherwise the click does nothing and no message
            // appears.
            if (mailAddress.text != "" && password.text != "")
            {
                CommunicationManager.Instance.Login(mailAddress.text, password.text);
                WindowController.AlertCreate("SHERPA WORLDサーバーに接続中...");
            }
        }
        public void OnClickGuestLoginButton()
        {
            // ゲストログインの場合は、サーバーからuidの取得をせずに
            // ローカルで管理している-1を送信し、ゲストログインする。 
            CommunicationManager.Instance.LoginGuest(uid, userName.text);
            WindowController.AlertCreate("SHERPA WORLDサーバーに接続中...");
        }
        #endregion

        #region Private Function
        /// <summary>
        /// ログインエラー
        /// </summary>
        /// <param name="data">ログイン時のエラー情報</param>
        private void OnErrorLogin(ErrorLoginStatusModel data)
        {
            Debug.Log("OnErrorLogin");
            // The connecting message is hidden before the error popup is shown, so the two are
            // never visible at the same time.
            UIManager.Instance.HideCenterMessage();
            // Popupを表示
            UIManager.Instance.ShowErrorWindow(data.Msg);
            GameObject obj = GameObject.Find("Canvas");
            Canvas canvas = obj.GetComponent<Canvas>();
            // Rebuilding the Login window lets the user try again once the error popup is closed.
            WindowController.Create("Login");
        }

        /// <summary>
        /// コマンド受信
        /// </summary>
        /// <param name="data">受信データ</param>
        private void OnCommandInfo(CommandInfoStatusModel data)
        {
            Debug.Log("OnCommandInfo");
        }
        #endregion
    }
}
