/*
 * Runs the in-world HUD: most public methods show or hide one serialized panel, and the Toggle
 * handlers copy the toggle's isOn state onto a window. It also relays user actions to other
 * singletons. Favourite select and delete clicks arrive through FavoriteManager's static
 * delegates, subscribed in Start, and turn into TeleportManager or CommunicationManager calls. The
 * chat, save-favourite and leave-room buttons call ChatManager, CommunicationManager, UserManager
 * and WorldController. The logo button steps through a four-state cycle held in menuMode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TorraRex
{
    public class UIManager : SingletonMonoBehaviour<UIManager>
    {
        [SerializeField]
        private GameObject mainMenu; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject mainMenuButton; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject mainMenuName; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject topMenu; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject rightMenu; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject bottomMenu; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject chatWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject captureWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject teleportWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject userWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject selectAvatarWindow;   // UIシーンのオブジェクト
        [SerializeField]
        private GameObject centerMessageWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject errorWindow; // UIシーンのオブジェクト
        [SerializeField]
        private Text centerMessageText; // UIシーンのオブジェクト
        [SerializeField]
        private Slider progressBarSlider; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject favoriteWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject mapWindow; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject mapCamera; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject webPanelUI; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject logoutUI; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject saveFavorite; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject virtualGamePad; // UIシーンのオブジェクト
        [SerializeField]
        private GameObject retryUI; // リトライボタン

        /// <summary>
        /// Captured in Start, so Start must run before the logo button is first clicked.
        /// </summary>
        private float mainMenuButtonDefaultX; // メインメニューボタンの初期位置

        /// <summary>
        /// Starts at 3, so the cycle runs 3, 0, 1, 2 and back to 3: the clicks show the name, hide
        /// it, slide the button 100 units left, then slide it back.
        /// </summary>
        private int menuMode = 3; // メニューのアニメーション

        void Start()
        {
            // お気に入り選択ボタンが押されたらここを呼ぶ
            FavoriteManager.OnClickSelectFavoriteButtonEventHandler += OnClickSelectFavoriteButton;
            // From here on, a favourite button's index reaches OnClickSelectFavoriteButton or
            // OnClickDeleteFavoriteButton through the static delegates.
            FavoriteManager.OnClickDeleteFavoriteButtonEventHandler += OnClickDeleteFavoriteButton;

            // メインボタンの初期位置
            // Taken once at start, so the slide always returns to this x even if a click comes
            // mid-tween.
            mainMenuButtonDefaultX = mainMenuButton.transform.position.x;
        }

        // メインメニューボタンを押した時のアニメーションメイン
        public void OnClickSWLogoButton()
        {
            // Y and Z are read on each click and only X changes; with a default X of 300, the
            // slide targets 200 and then 300.
            Vector3 pos = mainMenuButton.transform.position;
            float py = pos.y;
            float pz = pos.z;

            switch (menuMode)
            {
                case 0:
                    mainMenuName.SetActive(false);
                    menuMode = 1;
                    break;
                case 1:
                    // DOMove tweens the world position over half a second; a click during a tween
                    // starts a second tween toward the other target.
                    mainMenuButton.transform.DOMove(new Vector3(mainMenuButtonDefaultX - 100.0f, py, pz), 0.5f);
                    menuMode = 2;
                    break;
                case 2:
                    mainMenuButton.transform.DOMove(new Vector3(mainMenuButtonDefaultX, py, pz), 0.5f);
                    menuMode = 3;
                    break;
                case 3:
                    mainMenuName.SetActive(true);
                    menuMode = 0;
                    break;
            }
        }

        // チャットボタンが押された時の処理
        public void OnClickChatButton(Toggle t)
        {
        }

        // キャプチャボタンが押された時の処理
        public void OnClickCaptureButton(Toggle t)
        {
            // The window follows the toggle: on shows it and off hides it, and the teleport, user,
            // avatar and favourite toggles work the same way.
            if (t.isOn)
            {
                captureWindow.SetActive(true);
            }
            else
            {
                captureWindow.SetActive(false);
            }
        }

        // テレポートボタンが押された時の処理
        public void OnClickTeleportButton(Toggle t)
        {
            if (t.isOn)
            {
                teleportWindow.SetActive(true);
            }
            else
            {
                teleportWindow.SetActive(false);
            }
        }

        // ユーザーボタンが押された時の処理
        public void OnClickUserButton(Toggle t)
        {
            if (t.isOn)
            {
                userWindow.SetActive(true);
            }
            else
            {
                userWindow.SetActive(false);
            }
        }

        // アバター変更ボタンが押されたときの処理
        public void OnClickSelectAvatarButton(Toggle t)
        {
            if (t.isOn)
            {
                selectAvatarWindow.SetActive(true);
            }
            else
            {
                selectAvatarWindow.SetActive(false);
            }
        }

        // お気に入りボタン
        public void OnClickFavoriteButton(Toggle t)
        {
            if (t.isOn)
            {
                // Favourites are fetched per world. The window opens before the reply arrives.
                // お気に入りリストを取得する
                CommunicationManager.Instance.GetFavoriteList(WorldManager.GetCurrentWorldId());

                favoriteWindow.SetActive(true);
            }
            else
            {
                favoriteWindow.SetActive(false);
            }
        }

        // マップボタンが押された時の処理
        public void OnClickMapButton(Toggle t)
        {
            if (t.isOn)
            {
                // マップボタンが表示されたらカメラを有効にする
                mapCamera.SetActive(true);
                mapWindow.SetActive(true);
            }
            else
            {
                // The map camera goes off with the window, so it does not keep rendering while the
                // map is hidden.
                mapCamera.SetActive(false);
                mapWindow.SetActive(false);
            }
        }

        // 部屋から退出するボタンを押したときの処理
        public void OnClickLeaveRoomButton()
        {
            // 0 is UserManager's value for no next destination; it is set before WorldController
            // logs out of the current world.
            UserManager.SetMyNextWorldNo(0);
            WorldController.Instance.LogoutWorld();
        }

        // 全てのUIを消す
        public void HideAllUIWindow()
        {
            // メインのメニュー
            mainMenu.SetActive(false);
            topMenu.SetActive(false);
            rightMenu.SetActive(false);

            // サブのメニュー
            teleportWindow.SetActive(false);
            userWindow.SetActive(false);
            selectAvatarWindow.SetActive(false);
            favoriteWindow.SetActive(false);
            mapWindow.SetActive(false);

            // HideAllUIWindow does not touch the chat, capture, center message, error, retry,
            // bottom menu or game pad panels.
            logoutUI.SetActive(false);
            saveFavorite.SetActive(false);

            HideWebPanelUI();
        }

        // チャットを送信する
        public void OnCickSendChatButton(InputField inputField)
        {
            // The world id is read when send is pressed, so the message goes to the world the
            // player is in at that moment.
            string text = inputField.text;
            int WorldID = WorldManager.GetCurrentWorldId();

            // An empty input sends nothing.
            if (!string.IsNullOrEmpty(text))
            {
                ChatManager.Instance.SendChatMessage(WorldID, text);

                // The field is cleared only after a message has been handed to ChatManager.
                inputField.text = "";
            }
        }

        // メインメニューを表示する
        public void ShowMainMenu()
        {
            mainMenu.SetActive(true);
            topMenu.SetActive(true);
            rightMenu.SetActive(true);
        }

        // センターメッセージを表示する
        public void ShowCenterMessage()
        {
            centerMessageWindow.SetActive(true);
        }

        // センターメッセージを非表示にする
        public void HideCenterMessage()
        {
            // メッセージをリセットする
            SetCenterMessage("");

            // The text is emptied first, so the next ShowCenterMessage does not flash the old
            // message before a new one is set.
            centerMessageWindow.SetActive(false);
        }

        // センターメッセージを設定する
        public void SetCenterMessage(string message)
        {
            centerMessageText.text = message;
        }

        // プログレスバーを表示する
        public void ShowProgressBar()
        {
            progressBarSlider.gameObject.SetActive(true);

            // Reset to 0 on every show, so a new load does not start from the previous bar value.
            progressBarSlider.value = 0.0f;
        }

        // プログレスバーを隠す
        public void HideProgressBar()
        {
            progressBarSlider.gameObject.SetActive(false);
        }

        // プログレスバーの値を設定する
        public void SetProgressBarValue(float value)
        {
            // The value is passed as given, and the Slider clamps it to its own minimum and
            // maximum.
            progressBarSlider.value = value;
        }

        // WebPanelUIを表示する
        public void ShowWebPanelUI()
        {
            webPanelUI.SetActive(true);
        }

        // WebPanelUIを隠す
        public void HideWebPanelUI()
        {
            webPanelUI.SetActive(false);
        }

        // ログアウトUIを表示する
        public void ShowLogoutUI()
        {
            logoutUI.SetActive(true);
        }

        // お気に入り選択ボタンが押された時の処理
        public void OnClickSelectFavoriteButton(int no)
        {
            Debug.Log("OnClickSelectFavoriteButton: " + no);

            // 登録されたお気に入り情報を取得する
            Vector3 pos = FavoriteManager.Instance.GetFavoritePosition(no);
            Quaternion rot = FavoriteManager.Instance.GetFavoriteRotation(no);

            // テレポートマネージャを使いすぐにテレポートする
            TeleportManager.Instance.TeleportInstantly(pos, rot);
        }

        // お気に入り削除ボタンが押された時の処理
        public void OnClickDeleteFavoriteButton(int no)
        {
            Debug.Log("OnClickDeleteFavoriteButton: " + no);

            // お気に入り情報を削除する
            int wid = WorldManager.GetCurrentWorldId();
            string fname = FavoriteManager.Instance.GetFavoriteName(no);

            // Deletion is by world id and favourite name, not by index; the local list is left
            // unchanged here.
            CommunicationManager.Instance.DeleteFavorite(wid, fname);
        }

        // 現在地をお気に入りに登録する
        public void OnClickSaveFavoriteButton()
        {
            string wname = WorldManager.GetCurrentWorldName();
            int wid = WorldManager.GetCurrentWorldId();

            // プレイヤーの座標情報を取る
            Vector3 pos = AvatarController.Instance.GetPlayerPosition();
            // The saved name joins the world name and the raw float coordinates, so a world named
            // Plaza at (1.5, 0, -3) gives "Plaza (1.5,0,-3)"; the number text follows the current
            // culture's format.
            float x = pos.x;
            float y = pos.y;
            float z = pos.z;

            Quaternion rot = AvatarController.Instance.GetPlayerRotation();
            // Rotation is sent as Euler degrees, each component in 0..360 as eulerAngles returns
            // it.
            float rx = rot.eulerAngles.x;
            float ry = rot.eulerAngles.y;
            float rz = rot.eulerAngles.z;

            // 保存時のデータ
            // [ワールド名 (x座標,y座標,z座標)]
            string fname = wname + " (" + x + "," + y + "," + z + ")";

            // お気に入りを登録する
            CommunicationManager.Instance.SaveFavorite(wid, fname, x, y, z, rx, ry, rz);
        }

        // リトライボタンを表示する
        public void ShowRetryUI()
        {
            retryUI.SetActive(true);
        }

        // リトライボタンを非表示にする
        public void HideRetryUI()
        {
            retryUI.SetActive(false);
        }

        // エラーウインドウを表示する
        public void ShowErrorWindow(string message)
        {
            errorWindow.SetActive(true);
            errorWindow.GetComponent<ErrorWindow>().SetErrorMessage(message, ErrorWindowNButtonType.OK); // OK固定
        }
        /// <summary>
        /// For callers that choose the button layout with a type string; the one-argument form
        /// always uses the OK layout.
        /// </summary>
        public void ShowErrorWindow(string message,string type)
        {
            errorWindow.SetActive(true);
            errorWindow.GetComponent<ErrorWindow>().SetErrorMessage(message, type);
        }

        // エラーウインドウを非表示にする
        public void HideErrorWindow()
        {
            errorWindow.SetActive(false);
        }

        // バーチャルゲームパットを表示する
        public void ShowVirtualGamePad()
        {
            virtualGamePad.SetActive(true);
        }

        // バーチャルゲームパットを非表示にする
        public void HideVirtualGamePad()
        {
            virtualGamePad.SetActive(false);
        }

        private void OnApplicationQuit()
        {
            // Hides the error window as the application quits.
            HideErrorWindow();
        }
    }

}
