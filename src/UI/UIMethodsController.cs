/*
 * Builds a static registry that maps button process names to the actions they run, for a UI that
 * finds a button's behaviour by name. Each registration group creates an ItemData with
 * ItemData.Create, sets its processName, adds one or more lambdas to its methods list and appends
 * it to processes. Awake clears the registry and then calls SetProcessList, which runs the groups
 * in a fixed order. Later lookups go through GetItemdata and ProcessCheck, which match processName
 * exactly. Many actions read and write state that lives on other buttons' ItemData components,
 * such as num and url, so some handlers depend on others having run first.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Vuplex.WebView;
using UniRx;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using System;

namespace TorraRex.UI
{
    /// <summary>
    /// Holds no per-button state of its own except the timeline web view. All button behaviour is
    /// held in closures stored in the static processes list, so the registry stays valid only while
    /// the instance whose Awake filled it is alive.
    /// </summary>
    public class UIMethodsController : MonoBehaviour
    {
        /// <summary>
        /// Shared registry of every button action, looked up by processName. It is static; each
        /// Awake of this component fills it anew.
        /// </summary>
        public static List<ItemData> processes =new List<ItemData>();
        /// <summary>
        /// The timeline's web view, replaced on each press of the timeline button.
        /// </summary>
        private CanvasWebViewPrefab timelineWebView;
        private void Awake()
        {
            // The registry has to be filled before any button looks up its action, so registration
            // happens in Awake rather than Start. The set of an earlier load of the scene is dropped.
            processes.Clear();
            SetProcessList();
        }
        /// <summary>
        /// Runs every registration group once, in this order. GetItemdata returns the first match
        /// when a name appears more than once, so this order decides which group's entry wins.
        /// Calling this again without clearing processes adds a second copy of every entry, and
        /// GetItemdata then logs the count for each duplicated name.
        /// </summary>
        public void SetProcessList()
        {
            MainWindowMethods();
            MainWindow_VRMethods();
            LoginMethods();
            R_windowMethods();
            WorldSelectMethods();
            AvatarSelectMethods();
            ItemSelectMethods();
            ARUIMethods();
            DialogMethods();
            OtherMethods();
        }
        /// <summary>
        ///　親の名称　Dialog_Delete
        /// </summary>
        public void DialogMethods()
        {
            //Dialogの削除
            ItemData DialogDelete = ItemData.Create();
            // Dialog process names are passed as strings to WindowController.DialogCreate by other
            // handlers, so each name here must match the string used at the call site exactly.
            DialogDelete.processName = "Dialog_Delete";
            DialogDelete.methods.Add((item) =>
            {
                WindowController.DialogDelete();
            });
            processes.Add(DialogDelete);
            //WEBCallを受け取るUI
            ItemData RTCyes = ItemData.Create();
            RTCyes.processName = "DialogRTC_is2_Yes";
            RTCyes.methods.Add((item) =>
            {
                // The UserProf block is activated before its browser is looked up, and media
                // capture is enabled before any page loads, so the call page can use the camera
                // and microphone.
                WindowManager.GetBlock("UserProf").SetActive(true);
                var web = WindowManager.Getitem("UserProf_is0_proimage").transform.Find("Browser (GUI)").GetComponent<CanvasWebViewPrefab>();
                StandaloneWebView.SetAudioAndVideoCaptureEnabled(true);
                // The URL is loaded one frame after the block is switched on, not in the same
                // frame as the activation.
                Observable.TimerFrame(1).Subscribe(_ =>
                {
                    web.WebView.LoadUrl(VideoChatEvent.Data.Url);                    
                });


                // The call URL is also stored on the full-screen button's ItemData, so the same
                // call can be read from that button after this dialog is gone.
                WindowManager.Getitem("UserProf_is4_full").GetComponent<ItemData>().url = VideoChatEvent.Data.Url;
                WindowController.DialogDelete();
            });
            processes.Add(RTCyes);
            ItemData RTCno = ItemData.Create();
            RTCno.processName = "DialogRTC_is2_No";
            RTCno.methods.Add((item) =>
            {
                WindowController.DialogDelete();
                // The caller's uid, which VideoChatEvent wrote on this dialog's No button, is the
                // cancel target for the incoming call.
                CommunicationManager.Instance.SendWebCallCancel(WindowManager.Getitem("DialogRTC_is2_No").GetComponent<ItemData>().num);
            });
            processes.Add(RTCno);
            //呼び出すほうのUI            
            ItemData RTCset = ItemData.Create();
            RTCset.processName = "DialogRTC_is2_Send";
            RTCset.methods.Add((item) =>
            {
                // The Send button of the outgoing-call dialog opened by profUI_is1_Vchat runs this
                // action. The callee comes from the num field on that video-chat button's
                // ItemData. For example, if num is 42, GetWebCallURL(42) is requested and the
                // dialog is then removed.
                var  chat = WindowManager.Getitem("profUI_is1_Vchat").GetComponent<ItemData>();
                CommunicationManager.Instance.GetWebCallURL(chat.num);
                WindowController.DialogDelete();

            });
            processes.Add(RTCset);

            //WEBCallを送った瞬間をとじる
            ItemData RTCclose = ItemData.Create();
            // The close choice of the outgoing-call dialog only removes the dialog. No cancel is
            // sent to the server.
            RTCclose.processName = "DialogRTC_is2_close";
            RTCclose.methods.Add((item) =>
            {

                WindowController.DialogDelete();

            });
            processes.Add(RTCclose);


            ItemData DialogTest0 = ItemData.Create();
            DialogTest0.processName = "Dialog_test_0";
            DialogTest0.methods.Add((item) =>
            {
                Debug.Log("ok");
                WindowController.DialogDelete();

            });
            processes.Add(DialogTest0);

            ItemData DialogTest1 = ItemData.Create();
            DialogTest1.processName = "Dialog_test_1";
            DialogTest1.methods.Add((item) =>
            {
                Debug.Log("off");
                WindowController.DialogDelete();

            });
            processes.Add(DialogTest1);


            ItemData DialogEscYes = ItemData.Create();
            DialogEscYes.processName = "DialogEsc_is2_Yes";
            DialogEscYes.methods.Add((item) =>
            {
                // Outside the editor this ends the process at once, so the DialogDelete after it
                // only runs inside the editor.
                if(!Application.isEditor)  System.Diagnostics.Process.GetCurrentProcess().Kill(); 
                WindowController.DialogDelete();
            });
            processes.Add(DialogEscYes);

            ItemData DialogMoveLobby = ItemData.Create();
            // The name is spelled exactly as the home button passes it to DialogCreate, and the
            // two strings must stay identical.
            DialogMoveLobby.processName = "Daialog_movelobby";
            DialogMoveLobby.methods.Add((item) =>
            {
                // The next world number is set to 0 before logging out. Then all canvases are
                // removed and the client logs into world 11, the same id that the home button
                // checks before it offers this dialog.
                UserManager.SetMyNextWorldNo(0);
                WorldController.Instance.LogoutWorld();
                WindowController.AllCanvasDelete();
                WorldController.Instance.LoginWorld(11);

            });
            processes.Add(DialogMoveLobby);
            
            ItemData MicOn = ItemData.Create();
            MicOn.processName = "Dialog_MicON";
            MicOn.methods.Add((Item) =>
            {
                // The Vivox mute state and the stored setting are both given the same value, so
                // the live microphone and the saved preference stay in step. Passing false
                // unmutes.
                VivoxManager.Instance.SetMicrophoneMute(false);
                SettingManager.SetVivoxMuteOnOff(false);
                WindowController.DialogDelete();
            });
            processes.Add(MicOn);

            ItemData MicOff = ItemData.Create();
            MicOff.processName = "Dialog_MicOff";
            MicOff.methods.Add((Item) =>
            {
                VivoxManager.Instance.SetMicrophoneMute( true);
                SettingManager.SetVivoxMuteOnOff(true);
                WindowController.DialogDelete();
            });
            processes.Add(MicOff);



        }



        private void AvatarSelectMethods()
        {
            ItemData AvatarSelectClose = ItemData.Create();
            AvatarSelectClose.processName = "AS_Title_is1_close";
            AvatarSelectClose.methods.Add((item) =>
            {
                // Both the desktop canvas and the VR canvas are deleted, so one close button works
                // in either mode.
                WindowController.DeleteWindow("AvatarSelectCanvas");
                WindowController.DeleteWindow("AvatarSelect_VRCanvas");

            });
            processes.Add(AvatarSelectClose);

            ItemData AS_pageLeft = ItemData.Create();
            AS_pageLeft.processName = "AS_R_is1_left";
            AS_pageLeft.methods.Add((item) =>
            {

                Debug.Log("AS_R_is1_left");
                // Avatar pages are counted from 1, and the current page is kept in the num field
                // of the AS_R_is1_count item. From page 3 the new page is 2; from page 1 the
                // result 0 fails the check and nothing changes.
                var count = WindowManager.Getitem("AS_R_is1_count").GetComponent<ItemData>().num;
                var page = count - 1;
                if (page != 0)
                {
                    // The page is redrawn first, and the stored counter is updated only after the
                    // redraw call returns.
                    WindowController.AvatarSelectPageChange(AvatarSelectManager.imageInfos, page);
                    WindowManager.Getitem("AS_R_is1_count").GetComponent<ItemData>().num = page;
                }



            });
            processes.Add(AS_pageLeft);


            ItemData AS_pageRight = ItemData.Create();
            AS_pageRight.processName = "AS_R_is1_right";
            AS_pageRight.methods.Add((item) =>
            {

                Debug.Log("AS_R_is1_right");
                var count = WindowManager.Getitem("AS_R_is1_count").GetComponent<ItemData>().num;
                Debug.Log("AvatarSelectManager.imageInfos.Count"+AvatarSelectManager.imageInfos.Count / 6);
                // With 6 avatars per page, 13 images give (13+5)/6 = 3 pages, so right moves only
                // while count is under 3; 12 images give 2 pages.
                if ((AvatarSelectManager.imageInfos.Count + 5) / 6 > count)
                {
                    // The list is redrawn for the next page and the counter stored on
                    // AS_R_is1_count is increased to match. The left handler reads that same
                    // counter.
                    WindowController.AvatarSelectPageChange(AvatarSelectManager.imageInfos, count + 1);
                    WindowManager.Getitem("AS_R_is1_count").GetComponent<ItemData>().num = count + 1;
                    Debug.Log("pagenext");
                }



            });
            processes.Add(AS_pageRight);
        }




        private void WorldSelectMethods()
        {


            //右矢印ボタン
            ItemData WS_pageRight = ItemData.Create();
            WS_pageRight.processName = "WS_R_is1_right";
            WS_pageRight.methods.Add((item) =>
            {
                // World paging keeps no page counter here. The call receives 2 for right, 1 for
                // left, and the current world id.
                WindowController.WorldSelectPageChange(WorldSelectManager.imageInfos, 2, WorldManager.GetCurrentWorldId());
            });
            processes.Add(WS_pageRight);
            //左矢印ボタン
            ItemData WS_pageLeft = ItemData.Create();
            WS_pageLeft.processName = "WS_R_is1_left";
            WS_pageLeft.methods.Add((item) =>
            {
                WindowController.WorldSelectPageChange(WorldSelectManager.imageInfos, 1, WorldManager.GetCurrentWorldId());
            });
            processes.Add(WS_pageLeft);
            //close処理
            ItemData WS_close = ItemData.Create();
            WS_close.processName = "WS_Title_is1_close";
            WS_close.methods.Add((item) =>
            {
                WindowController.DeleteWindow("WorldSelectCanvas");
                WindowController.DeleteWindow("WorldSelect_VRCanvas");
            });
            processes.Add(WS_close);
        }

        private void ItemSelectMethods()
        {
            //右矢印ボタン
            ItemData IS_pageRight = ItemData.Create();
            IS_pageRight.processName = "IS_R_is1_right";
            IS_pageRight.methods.Add((item) =>
            {
                // Item paging works like world paging, with 2 for right and 1 for left, but passes
                // no world id.
                WindowController.ItemSelectPageChange(ItemSelectManager.imageInfos, 2);
            });
            processes.Add(IS_pageRight);
            //左矢印ボタン
            ItemData IS_pageLeft = ItemData.Create();
            IS_pageLeft.processName = "IS_R_is1_left";
            IS_pageLeft.methods.Add((item) =>
            {
                WindowController.ItemSelectPageChange(ItemSelectManager.imageInfos, 1);
            });
            processes.Add(IS_pageLeft);
            //close処理
            ItemData IS_close = ItemData.Create();
            IS_close.processName = "IS_Title_is1_close";
            IS_close.methods.Add((item) =>
            {
                WindowController.DeleteWindow("ItemSelectCanvas");
                WindowController.DeleteWindow("ItemSelect_VRCanvas");
            });
            processes.Add(IS_close);
        }




        private void R_windowMethods()
        {
            //profUI  チャットボタン
            ItemData profUI_is1_chatopen = ItemData.Create();
            profUI_is1_chatopen.processName = "profUI_is1_chatopen";
            profUI_is1_chatopen.methods.Add((item) =>
            {
                // The block that holds the pressed button is hidden by resolving the button by its
                // own name. The Chat block is then shown in its place.
                WindowManager.GetMyitemBlock(WindowManager.Getitem(item.name)).gameObject.SetActive(false);
                WindowManager.GetBlock("Chat").SetActive(true);
            });
            processes.Add(profUI_is1_chatopen);
            //Chat 戻るボタン
            ItemData Chat_is4_closechatwindow = ItemData.Create();
            Chat_is4_closechatwindow.processName = "Chat_is4_closechatwindow";
            Chat_is4_closechatwindow.methods.Add((item) =>
            {
                // This mirrors the chat-open action: the block that holds this button is hidden
                // and profUI is shown again.
                WindowManager.GetMyitemBlock(WindowManager.Getitem(item.name)).gameObject.SetActive(false);
                WindowManager.GetBlock("profUI").SetActive(true);
            });
            processes.Add(Chat_is4_closechatwindow);
           // チャットを送る
            ItemData Chat_is3_chatsend = ItemData.Create();
            Chat_is3_chatsend.processName = "Chat_is3_chatsend";
            Chat_is3_chatsend.methods.Add((item) =>
            {
                var chatInput = WindowManager.Getitem("Chat_is3_ChatInput").GetComponent<InputField>();
                var message = chatInput.text;
                var worldId = WorldManager.GetCurrentWorldId();
                // InputField text is an empty string rather than null when nothing is typed.
                if (!string.IsNullOrEmpty(message))
                {
                    // The message is sent for the current world id, and the field is cleared only
                    // after a send, so a failed empty press leaves nothing to clear.
                    ChatManager.Instance.SendChatMessage(worldId,message);
                    chatInput.text = "";
                }
            });
            processes.Add(Chat_is3_chatsend);
            //チャットclose処理
            ItemData UserProf_is3_close = ItemData.Create();
            UserProf_is3_close.processName = "UserProf_is3_close";
            UserProf_is3_close.methods.Add((item) =>
            {
                var window = WindowManager.GetBlock("UserProf");
                var target = WindowManager.Getitem("UserProf_is0_proimage");
                // The used browser is replaced instead of hidden, which drops any call page that
                // was loaded. The new instance is renamed because Unity appends "(Clone)" to
                // instantiated objects, and other actions find the browser by the exact name
                // "Browser (GUI)".
                GameObject.Destroy(target.transform.Find("Browser (GUI)").gameObject);
                Instantiate(Resources.Load("UI/SWParts/Browser (GUI)"),target.transform).name = "Browser (GUI)";
                window.SetActive(false);
            });
            processes.Add(UserProf_is3_close);



            //プロフィール独立閉じる
            ItemData prof_is3_close = ItemData.Create();
            prof_is3_close.processName = "prof_is3_close";
            prof_is3_close.methods.Add((item) =>
            {
                // Closing the standalone profile hides all three related blocks, prof, profUI and
                // Chat, whichever of them is showing.
                var   prof = WindowManager.GetBlock("prof");
                var   profUI = WindowManager.GetBlock("profUI");
                var   chat = WindowManager.GetBlock("Chat");
                prof.SetActive(false);
                profUI.SetActive(false);
                chat.SetActive(false);
            });
            processes.Add(prof_is3_close);


            //ビデオチャット開始ボタン
            ItemData profUI_is1_Vchat = ItemData.Create();
            profUI_is1_Vchat.processName = "profUI_is1_Vchat";
            profUI_is1_Vchat.methods.Add((item) =>
            {
                // This dialog's Yes and No buttons are wired to DialogRTC_is2_Send and
                // DialogRTC_is2_close, which are registered in DialogMethods.
                WindowController.DialogCreate("Web電話", "ビデオ通話を発信しますか？", "DialogRTC_is2_Send", "DialogRTC_is2_close");

            });
            processes.Add(profUI_is1_Vchat);
            //ビデオチャット最大化
            ItemData UserProf_is4_full = ItemData.Create();
            UserProf_is4_full.processName = "UserProf_is4_full";
            UserProf_is4_full.methods.Add((item) =>
            {
                Debug.Log("UserProf_is4_full");
                // The VideoChat window is created first so that VideoWindow_is1_full exists before
                // it is looked up.
                WindowController.Create("VideoChat");
                var chat = WindowManager.Getitem("UserProf_is4_full").GetComponent<ItemData>();
                var move = WindowManager.Getitem("UserProf_is0_proimage").transform.Find("Browser (GUI)");
                var videoWindow = WindowManager.Getitem("VideoWindow_is1_full");
                // Passing false for worldPositionStays makes the browser take its layout from the
                // new parent, not keep its old screen position. The same browser object, with its
                // loaded call, moves into the larger window.
                move.transform.SetParent(videoWindow.transform,false);
            });
            processes.Add(UserProf_is4_full);
            //マップ最大化
            ItemData mapScaleChange = ItemData.Create();
            mapScaleChange.processName = "Map_is0_small";
            mapScaleChange.methods.Add((item) =>
            {
             
              // Island 1 of the Map block flips between shown and hidden on each press.
              var islandTarget = WindowManager.GetIsland("Map",1);

                    if (islandTarget.activeSelf)
                {
                    islandTarget.SetActive(false);
                }
                else
                {
                    islandTarget.SetActive(true);
                }
               


            });
            processes.Add(mapScaleChange);
            //マップclose
            ItemData mapclose = ItemData.Create();
            mapclose.processName = "Map_is0_close";
            mapclose.methods.Add((item) =>
            {

                // Only the Map block is hidden. Its island keeps its own active state, and the map
                // button switches it back on when it reopens the map.
                WindowManager.GetBlock("Map").SetActive(false);

            });
            processes.Add(mapclose);


        }


        private void LoginMethods()
        {
            ItemData LoginCenter_is3_Login = ItemData.Create();
            LoginCenter_is3_Login.processName = "LoginCenter_is3_Login";
            LoginCenter_is3_Login.methods.Add((item) =>
            {
                var email =WindowManager.Getitem("LoginCenter_is1_Email").GetComponent<InputField>().text;
                var pass = WindowManager.Getitem("LoginCenter_is1_Password").GetComponent<InputField>().text;
                var toggle =WindowManager.Getitem("LoginCenter_is2_loginHold").GetComponent<Toggle>();
                // Login is attempted only when both fields are non-empty. Otherwise the press does
                // nothing and the window stays open.
                if (email != "" && pass != "")
                {
                    Debug.Log(email);
                    CommunicationManager.Instance.Login(email,pass);
                    // The login window is deleted through the pressed item, and a progress alert
                    // replaces it while the request runs.
                    WindowController.DeleteWindow(item);
                    WindowController.AlertCreate("TORRAREX サーバーにログイン中…");
                    // The remember toggle is read after the request is sent. When it is on, the
                    // credentials are saved and the email becomes the selected id; when it is off,
                    // the stored values are removed.
                    if (toggle.isOn)
                    {
                        AccountController.SaveAccount(email,pass);
                        AccountController.SetSelectID(email);
                    }
                    else
                    {
                        AccountController.RemovePlayerPrefs();
                    }
                }
            });
            processes.Add(LoginCenter_is3_Login);
            ItemData LoginCenter_is3_CreteAccout = ItemData.Create();
            LoginCenter_is3_CreteAccout.processName = "LoginCenter_is3_CreteAccout";
            LoginCenter_is3_CreteAccout.methods.Add((item) =>
            {

            });
            processes.Add(LoginCenter_is3_CreteAccout);
        }



        private void MainWindowMethods()
        {

            //world ボタン
            ItemData WorldLoad = ItemData.Create();
            WorldLoad.processName = "Main_is0_world";

            WorldLoad.methods.Add((item) =>
            {
                // GameObject.Find only returns active objects, so a second press while the world
                // select canvas is showing does not create a duplicate.
                if (!GameObject.Find("WorldSelectCanvas"))
                {                    
                    WindowController.Create("WorldSelect");
                }
            });
            processes.Add(WorldLoad);
            ItemData ItemLoad = ItemData.Create();
            ItemLoad.processName = "Main_is0_document";
            ItemLoad.methods.Add((item) =>
            {

                // Guest users get an information dialog instead of the item selector. Its only
                // button runs Dialog_Delete.
                if (UserManager.IsMyGuestUser())
                {
                    WindowController.DialogCreate("お知らせ", "ゲストユーザーはアイテムはご利用になれません", "Dialog_Delete");
                }
                else
                {
                    if (!GameObject.Find("ItemSelectCanvas"))
                    {
                        WindowController.Create("ItemSelect");
                    }
                }
            });
            processes.Add(ItemLoad);
            ItemData Map = ItemData.Create();
            Map.processName = "Header_is1_map";
            Map.methods.Add((item) =>
            {
                var mapwindow = WindowManager.GetBlock("Map");
                var mapIsland = WindowManager.GetIsland("Map", 1);
                // The Map block and its island 1 are both switched on, so the map opens in the
                // state that Map_is0_small toggles.
                mapwindow.SetActive(true);
                mapIsland.SetActive(true);
            });
            processes.Add(Map);
            ItemData AvatarLoad = ItemData.Create();
            AvatarLoad.processName = "Main_is0_avator";
            AvatarLoad.methods.Add((item) =>
            {

                if (!GameObject.Find("AvatarSelectCanvas"))
                {
                    WindowController.Create("AvatarSelect");
                }
            });
            processes.Add(AvatarLoad);



            //裏向いて
            ItemData B_ichibawo_muku = ItemData.Create();
            B_ichibawo_muku.processName = "Header_is1_180";
            B_ichibawo_muku.methods.Add((item) =>
            {
                Debug.Log("Header_is1_180");
                AvatarController.Instance.MyAvatarLookAtCamera();
            });
            processes.Add(B_ichibawo_muku);
            //初期位置へ
            ItemData B_Syokinoichini_hidou = ItemData.Create();
            B_Syokinoichini_hidou.processName = "Header_is1_respawn";
            B_Syokinoichini_hidou.methods.Add((item) =>
            {
                Debug.Log("Header_is1_respawn");
                AvatarController.Instance.MyAvatarGotoSpawnPoint();
            });
            processes.Add(B_Syokinoichini_hidou);
            //ホームボタン
            ItemData B_Yado = ItemData.Create();
            B_Yado.processName = "Header_is1_home";
            B_Yado.methods.Add((item) =>
            {
                // The confirmation dialog is only offered when the current world id is not 11, the
                // world that Daialog_movelobby logs into. Declining runs Dialog_Delete.
                if(WorldManager.GetCurrentWorldId() != 11)WindowController.DialogCreate("ホームへ移動","ロビーへ戻りますか？","Daialog_movelobby","Dialog_Delete");
                Debug.Log("Header_is1_home");
            });
            processes.Add(B_Yado);
            //ヘッダーの矢印を動かす
            ItemData B_TorraRexT_Ue = ItemData.Create();
            B_TorraRexT_Ue.processName = "Header_is0_TorraRex";
            B_TorraRexT_Ue.methods.Add((item) =>
            {
                // The button's own num field drives a four-step cycle: 0 shows island1, 1 hides
                // it, 2 plays the left animation and 3 plays the right one, each step moving num
                // to the next value. Four presses starting at 0 end back at 0. A num outside 0 to
                // 3 matches no branch and the press does nothing.
                if (item.num == 0)
                {
                    WindowManager.GetBlock("Main").transform.Find("island1").gameObject.SetActive(true);
                    item.num =  1;

                }
                else   if (item.num == 1)
                {
                    WindowManager.GetBlock("Main").transform.Find("island1").gameObject.SetActive(false);
                    item.num = 2;
                }
                else if (item.num == 2)
                {
                    WindowManager.GetBlock("Main").transform.Find("island0/Panel").GetComponent<Animation>().Play("MainWindowisland0_left");
                    item.num = 3;
                }
                else if (item.num == 3)
                {
                    WindowManager.GetBlock("Main").transform.Find("island0/Panel").GetComponent<Animation>().Play("MainWindowisland0_right");
                    item.num = 0;
                }
            });
            processes.Add(B_TorraRexT_Ue);
            //プロフィールウィンドウ
            ItemData UserPref = ItemData.Create();
            UserPref.processName = "Main_is0_profile";
            UserPref.methods.Add((item) =>
            {
                // Logs the island that the pressed item's block and island fields point to.
                Debug.Log(WindowManager.GetIsland(item.block, item.island));
            });
            processes.Add(UserPref);
            //一人称カメラへ
            ItemData B_Isseisyou0 = ItemData.Create();
            B_Isseisyou0.processName = "Header_is1_1st";
            B_Isseisyou0.methods.Add((item) =>
            {
                // The camera switch is the first action; the second action registered below it is
                // empty.
                CameraManager.Instance.ChangeFirstPersonCamera();//一人称カメラへ
            });
            B_Isseisyou0.methods.Add((item) =>
            {
            });
            processes.Add(B_Isseisyou0);
            //三人称カメラへ
            ItemData B_Sannninnsyou0 = ItemData.Create();
            B_Sannninnsyou0.processName = "Header_is1_3rd";
            B_Sannninnsyou0.methods.Add((item) =>
            {
                CameraManager.Instance.ChangeThirdPersonCamera();//三人称カメラへ
            });
            B_Sannninnsyou0.methods.Add((item) =>
            {
            });
            processes.Add(B_Sannninnsyou0);
            //VRモードへ
            ItemData B_Vr = ItemData.Create();
            B_Vr.processName = "Header_is1_VR";
            // XR start-up is awaited before vrMode is checked, so the result reflects the attempt
            // just made.
            B_Vr.methods.Add(async item =>
            {
                var vrToggle = WindowManager.Getitem("Header_is1_VR").GetComponent<Toggle>();
                await VRManager.Instance.InitializeXR();
                if (VRManager.Instance.vrMode)
                {
                    WindowController.VROnOff();
                }
                else
                {
                    Debug.Log("VRNG");
                    // When XR could not start, a dialog explains this and the toggle is switched
                    // back off, so the toggle does not show VR as active.
                    WindowController.DialogCreate("VRモード", "VRモードにできませんでした", "Dialog_Delete");
                    vrToggle.isOn = false;
                }
            });
            B_Vr.methods.Add((item) =>
            {
                // The second action leaves VR only when it is active: XR is stopped first and the
                // UI is then switched back with VROnOff.
                if (VRManager.Instance.vrMode)
                {
                    VRManager.Instance.StopXR();
                    WindowController.VROnOff();
                }


            });
            processes.Add(B_Vr);
            //ARモードへ
            ItemData B_Ar = ItemData.Create();
            B_Ar.processName = "Header_is1_AR";
            B_Ar.methods.Add((item) =>
            {

                    // Every press of the AR button only shows a notice; its second action is
                    // empty.
                    WindowController.DialogCreate("お知らせ", "AR機能はiPhone iPadでのみ使用できます。","Dialog_Delete");

            });
            B_Ar.methods.Add((item) =>
            {
            });
            processes.Add(B_Ar);


            ItemData ProfileButton = ItemData.Create();
            ProfileButton.processName = "Main_is1_profile";
            ProfileButton.methods.Add((item) =>
            {
                Debug.Log(item.name);
            });
            processes.Add(ProfileButton);

            // 行先ボタン
            ItemData TimelineButton = ItemData.Create();
            TimelineButton.processName = "Main_is0_timeline";
            TimelineButton.methods.Add(async item =>
            {
                // Each press creates a new web view under MainWindowCanvas in place of the last one.
                if (timelineWebView != null)
                {
                    // The previous web view's GameObject is destroyed before a new one is made, so
                    // at most one timeline view is kept in the field at a time.
                    Destroy(timelineWebView.gameObject);
                }
                var web = CanvasWebViewPrefab.Instantiate();
                timelineWebView = web;
                web.InitialUrl = "https://pinterest.com";
                // Assigning transform.parent keeps the world position, so the new view is placed
                // under MainWindowCanvas without taking the canvas's local layout.
                web.transform.parent = GameObject.Find("MainWindowCanvas").transform;
                web.Initialized += (object s, EventArgs e) =>
                {
                    // The same address is set as InitialUrl and loaded again once the view raises
                    // Initialized.
                    web.WebView.LoadUrl("https://pinterest.com");

                };

            });
            processes.Add(TimelineButton);

            //ボイスチャット

            ItemData VoiceChat = ItemData.Create();
            VoiceChat.processName = "Header_is1_mic";
            VoiceChat.methods.Add((item) =>
            {
                // The two microphone actions only open dialogs. Their Yes buttons run Dialog_MicON
                // or Dialog_MicOff, which change the mute state and the saved setting.
                WindowController.DialogCreate("ボイスチャットをオン","ボイスチャットをオンにしました","Dialog_MicON");
            });
            VoiceChat.methods.Add((item) =>
            {
                WindowController.DialogCreate("ボイスチャットをオフ", "ボイスチャットをオフにしました", "Dialog_MicOff");
            });


            processes.Add(VoiceChat);
        }

      

        private void MainWindow_VRMethods()
        {
            

            // head main
            ItemData VR_logoButton = ItemData.Create();
            VR_logoButton.processName = "VRUI_logo";
            VR_logoButton.methods.Add((item) =>
            {

                // The logo button shows or hides the VR menu entries under island 0's Panel, and
                // its num field records which state comes next.
                var panel = WindowManager.GetIsland("VRMain", 0).transform.Find("Panel");
                Debug.Log(panel.name);
                if (item.num == 1)
                {
                    // When num is 1, every child of Panel is shown and num is set back to 0.
                    foreach (Transform i in panel.transform)
                    {
                        i.gameObject.SetActive(true);
                    }
                    item.num = 0;
                }
                else
                {
                    foreach (Transform i in panel.transform)
                    {  
                        // Only children whose ItemData index is from 1 to 9 are hidden, so an
                        // entry with index 0 or 10 and above stays visible. Each child is expected
                        // to carry an ItemData, since its index is read without a check.
                        if (i.GetComponent<ItemData>().index > 0 && i.GetComponent<ItemData>().index < 10)
                        {
                            i.gameObject.SetActive(false);
                        }
                    }
                    // The open VR menu canvas is closed along with the entries, and num is set to
                    // 1 so the next press shows them again.
                    WindowController.VRMenuCanvasDelete();
                    item.num = 1;
                }
            
            });
            processes.Add(VR_logoButton);
            //ワールド選択のみ
            ItemData VR_WorldButton = ItemData.Create();
            VR_WorldButton.processName = "VRUI_World";
            VR_WorldButton.methods.Add((item) =>
            {
                // Any open VR menu canvas is closed first. The world selector is then built from
                // the WorldSelect_VR layout under the WorldSelect name, unless its canvas is
                // already active.
                WindowController.VRMenuCanvasDelete();
                if (!GameObject.Find("WorldSelect_VRCanvas"))
                {
                    WindowController.Create("WorldSelect_VR", "WorldSelect");
                }
                
                
               
            });
            VR_WorldButton.methods.Add((item) =>
            {
                // The second action removes the VR world selector only when its canvas is active,
                // so pressing while it is closed does nothing.
                if (GameObject.Find("WorldSelect_VRCanvas"))
                {
                    WindowController.DeleteWindow("WorldSelect_VRCanvas");
                }
            });
            processes.Add(VR_WorldButton);
            //アバター
            ItemData VR_AvatarButton = ItemData.Create();
            VR_AvatarButton.processName = "VRUI_Avater";
            VR_AvatarButton.methods.Add((item) =>
            {
                WindowController.VRMenuCanvasDelete();
                if (!GameObject.Find("AvatarSelect_VRCanvas"))
                {
                    // Same pattern as the world button: the VR avatar selector opens once, and the
                    // second action below closes it.
                    WindowController.Create("AvatarSelect_VR","AvatarSelect");
                }
                
            });
            VR_AvatarButton.methods.Add((item) =>
            {
                if (GameObject.Find("AvatarSelect_VRCanvas"))
                {
                    WindowController.DeleteWindow("AvatarSelect_VRCanvas");
                }
            });
            processes.Add(VR_AvatarButton);
            //設定
            ItemData VR_SettingButton = ItemData.Create();
            VR_SettingButton.processName = "VRUI_Setting";
            VR_SettingButton.methods.Add((item) =>
            {
                // The settings button only leaves VR: when vrMode is set, XR is stopped and the UI
                // is switched back.
                if (VRManager.Instance.vrMode)
                {
                    VRManager.Instance.StopXR();
                    WindowController.VROnOff();
                }
            });
            processes.Add(VR_SettingButton);

        }


        private void ARUIMethods()
        {
            ItemData ARUI_is0_WorldActive = ItemData.Create();
            ARUI_is0_WorldActive.processName = "ARUI_is0_WorldActive";
            ARUI_is0_WorldActive.methods.Add((item) =>
            {

                
               
                if (GameObject.Find("WORLD_OBJECT"))
                {
                    
                    // Renderers are switched on for every object under WORLD_OBJECT that has a
                    // MeshRenderer and no Collider. The Select only sets the flag, and ToList
                    // forces the lazy query to run; without it no renderer would change.
                    GetAllChildren.GetAll(GameObject.Find("WORLD_OBJECT")).Where(x => x.GetComponent<MeshRenderer>() && !x.GetComponent<Collider>()).Select(x => { x.GetComponent<MeshRenderer>().enabled = true; return x; }).ToList();
                }

            });
            ARUI_is0_WorldActive.methods.Add((item) =>
            {
                
                
                
                
                // The second action hides the same set of objects again, using the same
                // MeshRenderer-without-Collider filter.
                GetAllChildren.GetAll(GameObject.Find("WORLD_OBJECT")).Where(x => x.GetComponent<MeshRenderer>() && !x.GetComponent<Collider>()).Select(x => { x.GetComponent<MeshRenderer>().enabled = false; return x; }).ToList();


            
            });
            processes.Add(ARUI_is0_WorldActive);
        }



        private void OtherMethods()
        {
            ItemData VideoWindow_is0_close = ItemData.Create();
            VideoWindow_is0_close.processName = "VideoWindow_is0_close";
            VideoWindow_is0_close.methods.Add((item) =>
            {
                // The browser is moved back under the profile image before VideoChatCanvas is
                // deleted, so it is not destroyed along with the video window and the call keeps
                // running in the small view.
                var move = WindowManager.Getitem("VideoWindow_is1_full").transform.Find("Browser (GUI)");
                var userProf = WindowManager.Getitem("UserProf_is0_proimage");
                move.transform.SetParent(userProf.transform, false);

                WindowController.DeleteWindow("VideoChatCanvas");
            });
            processes.Add(VideoWindow_is0_close);


            ItemData VersionUpdate_is0_update = ItemData.Create();
            VersionUpdate_is0_update.processName = "VersionUpdate_is0_update";
            VersionUpdate_is0_update.methods.Add((item) =>
            {
                Debug.Log("VersionUpdate_is0_update");

            // Opens a fixed URL with Application.OpenURL, which hands it to the platform outside
            // the app.
            Application.OpenURL("https://app-portal.example/app.php");
               
            });
            processes.Add(VersionUpdate_is0_update);

        }



        public static ItemData GetItemdata(string name)
        {
            // Matches are found by exact, case-sensitive comparison of processName across the
            // whole registry.
            List<ItemData> p =processes.Where(x => x.processName == name).ToList();

            // A single match is returned directly.
            if(p.Count == 1)
            {
                return p[0];
            }
            else
            {
                // With more than one match, the name and the match count are logged and the first
                // registered entry is returned. For example, after SetProcessList runs twice
                // without a clear, every name logs count 2 and yields the earlier entry.
                Debug.Log(name +"/"+p.Count);
                return p[0];
            }
        }

        public  static bool ProcessCheck(string name)
        {
            // Returns true when at least one registered entry has this exact name, whatever the
            // count, and false when the registry has none.
            List<ItemData> p =  processes.Where(x => x.processName == name).ToList();
            if(p.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
           
        }


    }

}
