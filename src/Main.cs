/*
 * Drives the session as a chain of event handlers, each completion starting the next request. On
 * start it subscribes to communication, world, voice and lobby events, then connects. Each
 * following step triggers the next: version check, login screen, voice login, user list, avatar
 * list, world list, then the default world. Entering and leaving a world follow the same pattern,
 * with voice-channel steps inserted only when the voice module is on. Logout sets a flag and
 * leaves the current world; once a scene unload completes, the unload handler closes both
 * connections and reconnects from the start.
 */
using System;
using System.Collections.Generic;
using TorraRex;
using TorraRex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour
{
    /// <summary>
    /// World entered automatically when the world list arrives and no world is current.
    /// </summary>
    private const int DEFAULT_WORLD_ID = 11;
    
    /// <summary>
    /// Set by LogoutTorraRex. While true, the next completed scene unload closes both connections
    /// and reconnects from the start.
    /// </summary>
    private bool logoutFlag = false;

    private void Start()
    {
        GetComponent<PermissionManager>().GetMicrophonePermission();
        StartTorraRex();
    }

    private void Update()
    {
        // GetKey stays true on every frame the key is held, so the Find check keeps the quit
        // dialog from being created again while one is open.
        if (Input.GetKey(KeyCode.Escape))
        {
            if (!GameObject.Find("DialogWindowCanvas"))
            {
                WindowController.DialogCreate("TorraRexの終了", "シェルパワールドを終了しますか？",
                    "DialogEsc_is2_Yes", "Dialog_Delete");
            }
        }
    }

    private void StartTorraRex()
    {
        // All handlers are registered before ConnectTorraRex so the first replies have listeners.
        // Nothing unsubscribes them, so a second call would register every handler again.
        AvatarController.OnChangeAvatarChromaKeyValueEventHandler += OnChangeAvatarChromaKeyValue;

        CommunicationManager.OnConnectCompleteEventHandler += OnConnectComplete;
        CommunicationManager.OnLoginCompleteEventHandler += OnLoginComplete;
        CommunicationManager.OnSocketConnectErrorEventHandler += OnSocketConnectError;
        CommunicationManager.OnSocketDisconnectEventHandler += OnSocketDisconnect;
        CommunicationManager.OnRecieveVersionEventHandler += OnRecieveAppVersion;
        CommunicationManager.OnCompleteGetUserInfoEventHandler += OnCompleteGetUserList;
        CommunicationManager.OnRecieveItemListEventHandler += OnRecieveItemList;
        CommunicationManager.OnWorldLoginedEventHandler += OnWorldLogined;
        CommunicationManager.OnAddWorldUserInfoEventHandler += OnAddWorldUserInfo;
        CommunicationManager.OnRemoveWorldUserInfoEventHandler += OnRemoveWorldUserInfo;
        CommunicationManager.OnCompleteGetWorldListEventHandler += OnCompleteGetWorldList;
        CommunicationManager.OnCompleteGetWorldUserListEventHandler += OnCompleteGetWorldUserList;
        CommunicationManager.OnLogoutWorldServerEventHandler += OnLogoutWorldServer;
        CommunicationManager.OnGetFavoriteListEventHandler += OnGetFavoriteList;
        CommunicationManager.OnRecieveAvatarListEventHandler += OnRecieveAvatarList;
        CommunicationManager.OnChangeOtherAvatarEventHandler += OnChangeOtherAvatar;
        CommunicationManager.OnPlayAnimationEventHandler += OnPlayAnimation;
        CommunicationManager.OnChangeAvatarPositionEventHandler += OnChangeAvatarPosition;
        CommunicationManager.OnChangeAvatarRotationEventHandler += OnChangeAvatarRotation;
        CommunicationManager.OnChangeAvatarScaleEventHandler += OnChangeAvatarScale;
        CommunicationManager.OnRecieveChatHistoryEventHandler += OnRecieveChatHistory;
        CommunicationManager.OnAddChatMessageEventHandler += OnAddChatMessage;
        CommunicationManager.OnRecieveCharCmpAvatarEventHandler += OnRecieveAvatarChromaKeyStatus;
        CommunicationManager.OnRecieveWorldItemListEventHandler += OnRecieveWorldItemList;
        CommunicationManager.OnDeletedWorldItemEventHandler += OnDeletedWorldItem;
        CommunicationManager.OnSavedWorldItemEventHandler += OnSavedWorldItem;
        CommunicationManager.OnMovedWorldItemEventHandler += OnMovedWorldItem;

        WorldController.OnLoginWorldEventHandler += OnLoginWorld;
        WorldController.OnCompleteUnloadSceneEventHandler += OnCompleteUnloadScene;
        WorldController.OnLogoutWorldEventHandler += OnLogoutWorld;

        // The same voiceChat flag decides every voice step below. When it is off, these events
        // have no listener and the non-voice branches are taken.
        if (ModuleManager.Instance.voiceChat)
        {
            VivoxManager.OnCompleteLoginVivoxEventHandler += OnCompleteLoginVivox;
            VivoxManager.OnCompleteJoinChannelEventHandler += OnCompleteJoinChannel;
            VivoxManager.OnCompleteLeaveChannelEventHandler += OnCompleteLeaveChannel;
            VivoxManager.OnAfterValueUpdatedEventHandler += OnAfterValueUpdated;
            VivoxManager.OnUpdate3DPositionEventHandler += OnUpdate3DPosition;
        }

        WorldSelectManager.OnSelectWorldEventHandler += OnSelectWorld;

        ConnectTorraRex();
    }

    public void ConnectTorraRex()
    {
        // OnConnectComplete removes this alert. On a socket error the center message is hidden and
        // the retry UI is shown instead.
        WindowController.Create("BackGround");
        WindowController.AlertCreate("SHERPA WORLDサーバーに接続中...");

        CommunicationManager.Instance.Connect();
    }

    private void OnConnectComplete()
    {
        WindowController.AlertDelete();
        CommunicationManager.Instance.GetAppVersion();
    }

    private void OnRecieveAppVersion(PutVersionStatusModel data)
    {
        Version version;

        // An empty server version becomes 0.0, which is never greater than the app version, so the
        // login screen is shown.
        if (String.IsNullOrEmpty(data.pf1Version.mac))
        {
            version = new Version();
        }
        else
        {
            version = new Version(data.pf1Version.mac);
        }

        var appVersion = new Version(Application.version);

        // バージョン確認
        Debug.Log("アプリのバージョン： " + appVersion);
        Debug.Log("サーバー側のバージョン： " + version);

        // Example: server 1.2.0 against app 1.1.5 compares greater, so the update window opens and
        // the login screen is never loaded. Equal versions go to login.
        if (version.CompareTo(appVersion) > 0)
        {
            // アップデートが必要
            Debug.Log("最新版に更新してください");
            WindowController.Create("VersionUpdate");
        }
        else
        {
            // 最新版 アップデート不要
            ShowLoginScreen();
        }
    }

    private void OnSocketConnectError()
    {
        Debug.Log("OnSocketConnectError");

        UIManager.Instance.HideCenterMessage();
        UIManager.Instance.ShowRetryUI();
    }

    private void OnSocketDisconnect()
    {
        Debug.Log("OnSocketDisconnect");
    }

    public void RetrySocketConnect()
    {
        UIManager.Instance.HideRetryUI();
        WindowController.AlertCreate("SHERPA WORLDサーバーに接続中...");

        // The old socket is closed before a new connection is opened.
        CommunicationManager.Instance.Close();
        CommunicationManager.Instance.Connect();
    }

    private void ShowLoginScreen()
    {
        // Loaded additively so the Main scene and this component stay alive. OnLoginComplete
        // unloads it again.
        SceneManager.LoadScene("Login", LoadSceneMode.Additive);
    }

    /// <summary>
    /// With voice on, the chain continues through OnCompleteLoginVivox, which then calls
    /// GetUserList. Without voice it goes straight to the user list.
    /// </summary>
    private void OnLoginComplete(int uid)
    {
        SceneManager.UnloadSceneAsync("Login");
        UserManager.SetMyUID(uid);

        if (ModuleManager.Instance.voiceChat)
        {
            WindowController.AlertCreate("ボイスチャットサーバーにログイン中…");
            VivoxManager.Instance.LoginUser(uid);
        }
        else
        {
            GetUserList();
        }
    }

    private void OnCompleteLoginVivox()
    {
        WindowController.AlertDelete();
        // The saved mute setting is applied right after voice login, before any channel is joined.
        if (SettingManager.GetVivoxMuteOnOff())
        {
            VivoxManager.Instance.SetMicrophoneMute(true);
        }

        GetUserList();
    }

    private void GetUserList()
    {
        WindowController.AlertCreate("TORRAREX 情報取得中…");

        CommunicationManager.Instance.GetUserList();
    }

    private void OnCompleteGetUserList(UserListStatusModel data)
    {
        // User info is stored before the avatar list is requested, and the avatar list reply in
        // turn requests the world list.
        UserManager.SetUserInfo(data);

        GetAvatarList();
    }

    public void GetAvatarList()
    {
        CommunicationManager.Instance.GetAvatarList();
    }


    private void OnRecieveAvatarList(List<AvatarModelInfo> list)
    {
        AvatarController.Instance.OnRecieveAvatarList(list);
        GetWorldList();
    }

    /// <summary>
    /// The item list is stored as it arrives and is not part of the login chain.
    /// </summary>
    private void OnRecieveItemList(PutItemListStatusModel data)
    {
        ItemManager.SetItemList(data.list);
    }

    private void GetWorldList()
    {
        CommunicationManager.Instance.GetWorldList();
    }

    private void OnCompleteGetWorldList(WorldListStatusModel data)
    {
        WorldManager.SetWorldInfo(data);

        // -1 means no current world. Only then is the default world entered, so a list that
        // arrives while inside a world just updates the stored data.
        if (WorldManager.GetCurrentWorldId() == -1)
        {
            ShowLobby();
        }
    }
    
    private void ShowLobby()
    {
        WindowController.AlertDelete();
        WorldController.Instance.LoginWorld(DEFAULT_WORLD_ID);
    }

    private void OnSelectWorld(int wid)
    {
        HideLobby(wid);
    }

    private void HideLobby(int wid)
    {
        // The lobby scene is unloaded before the chosen world is logged into.
        SceneManager.UnloadSceneAsync("WorldSelect");
        WorldController.Instance.LoginWorld(wid);
    }

    private void OnLoginWorld(int wid)
    {
        // Movement is locked while the world login is in progress.
        SWInputManager.SetInputMode(InputMode.NO_MOVE);
        CommunicationManager.Instance.LoginWorld(wid);
    }

    private void OnWorldLogined()
    {
        WorldController.Instance.OnLoginWorldServer();
    }

    /// <summary>
    /// With voice on, the channel join reply (OnCompleteJoinChannel) loads the world. Without voice
    /// the world loads here directly.
    /// </summary>
    private void OnCompleteGetWorldUserList(WorldUserListStatusModel worldUser)
    {
        WindowController.AlertCreate("ワールドボイスチャット接続中…");
        WorldController.Instance.OnGetWorldUserList(worldUser);

        if (ModuleManager.Instance.voiceChat)
        {
            VivoxManager.Instance.ConnectChannel(WorldManager.GetCurrentWorldId());
        }
        else
        {
            WorldController.Instance.LoadWorld();
        }
    }

    private void OnAddWorldUserInfo(WorldInOutStatusModel data)
    {
        WorldController.Instance.AddWorldUserInfo(CnvWorldInOutModelToWorldUser(data));
    }

    private void OnRemoveWorldUserInfo(WorldInOutStatusModel data)
    {
        WorldController.Instance.RemoveWorldUserInfo(CnvWorldInOutModelToWorldUser(data));
    }

    /// <summary>
    /// Field-by-field copy from the server's in/out model into the WorldUser shape that
    /// WorldController takes.
    /// </summary>
    private WorldUser CnvWorldInOutModelToWorldUser(WorldInOutStatusModel data)
    {
        return new WorldUser()
        {
            uid = data.Uid,
            user_name = data.UserName,
            icon = data.Icon,
            icon_time = data.IconTime,
            aid = data.Aid,
            waid = data.Waid,
            avatar_file = data.avatar_file,
            avatar_time = data.avatar_time,
            chr_avatar = data.chr_avatar,
            x = data.x,
            y = data.y,
            z = data.z,
            rx = data.rx,
            ry = data.ry,
            rz = data.rz,
            sx = data.sx,
            sy = data.sy,
            sz = data.sz,
            is_exist = data.IsExist
        };
    }
    
    private void OnRecieveWorldItemList(WorldItem[] list)
    {
        Debug.Log("OnRecieveWorldItemList");
        foreach (var item in list)
        {
            // Each item is registered under its wiid before being displayed at its position and
            // rotation.
            WorldManager.AddCurrentWorldItem(item.wiid, item);
            WorldController.Instance.DispWorldItem(item.wiid, item.iid, item.x, item.y, item.z, item.rx, item.ry, item.rz);
        }
    }
    
    private void OnDeletedWorldItem(DeletedWorldItemStatusModel data)
    {
        Debug.Log("OnDeletedWorldItem");
        WorldController.Instance.OnCompleteDeleteWorldItem(data.Q);
    }

    // 保存・移動の返信の q は対象の wiid
    private void OnSavedWorldItem(SavedWorldItemStatusModel data)
    {
        WorldController.Instance.OnCompleteAddWorldItem(data.Q, WorldController.Instance.requestedWorldItem);
    }

    private void OnMovedWorldItem(MovedWorldItemStatusModel data)
    {
        WorldController.Instance.OnCompleteMoveWorldItem(data.Q, WorldController.Instance.requestedWorldItem);
    }
    
    private void OnLogoutWorld(int wid)
    {
        // The player's position, rotation and scale are saved under their uid before the logout
        // request is sent.
        SWInputManager.SetInputMode(InputMode.NO_MOVE);
        int uid = UserManager.GetMyUID();
        AvatarController.Instance.SavePosition(uid);
        AvatarController.Instance.SaveRotation(uid);
        AvatarController.Instance.SaveScale(uid);
        
        CommunicationManager.Instance.LogoutWorld(wid);
    }

    private void OnLogoutWorldServer()
    {
        WorldController.Instance.OnLogoutWorldServer();
        UIManager.Instance.HideAllUIWindow();
        WindowController.AlertCreate("ワールドを退室中…");

        // With voice on, LeaveWorld runs only after OnCompleteLeaveChannel fires. Otherwise it
        // runs at once.
        if (ModuleManager.Instance.voiceChat)
        {
            VivoxManager.Instance.LeaveAllChannel();
        }
        else
        {
            LeaveWorld();
        }
    }

    private void OnCompleteLeaveChannel()
    {
        LeaveWorld();
    }

    private void LeaveWorld()
    {
        WorldController.Instance.OnCompleteLogoutWorldChat();
        SpawnPointManager.Instance.ClearSpawnPointInfo();
        TeleportManager.Instance.ClearTeleporterInfo();
        WorldTeleportManager.Instance.ClearWorldTeleporterInfo();
        AvatarController.Instance.DeSpawnPlayerAvatar();
        // The player is moved under /Main before the despawn of all avatars.
        AvatarController.Instance.SetPlayerParent(GameObject.Find("/Main").transform);
        AvatarController.Instance.DeSpawnAllAvatar();
    }

    private void OnCompleteUnloadScene()
    {
        // Unload completions are ignored unless a logout is pending.
        if (logoutFlag)
        {
            Logout();
            WindowController.AllCanvasDelete();
            ConnectTorraRex();
        }
    }

    private void Logout()
    {
        CommunicationManager.Instance.Close();
        VivoxManager.Instance.LogOut();
        WorldManager.LogoutWorld();
        // Clearing the flag keeps later scene unloads from triggering another reconnect.
        logoutFlag = false;
    }

    private void OnCompleteJoinChannel()
    {
        WorldController.Instance.LoadWorld();
    }

    private void OnAfterValueUpdated(int uid, bool flag)
    {
        WorldController.Instance.OnChangeVoiceChatStatus(uid, flag);
    }

    private void OnUpdate3DPosition()
    {
        AvatarController.Instance.UpdateVoicePosition();
    }

    private void OnGetFavoriteList(List<SWFavorite> list)
    {
        FavoriteManager.Instance.SetFavoriteInfo(list);
    }

    private void OnChangeOtherAvatar(int uid, string aid)
    {
        AvatarController.Instance.ChangeOtherAvatar(uid, aid);
    }

    private void OnPlayAnimation(int uid, string name)
    {
        AvatarController.Instance.PlayAnimation(uid, name);
    }

    private void OnChangeAvatarPosition(int uid, float x, float y, float z)
    {
        AvatarController.Instance.ChangePosition(uid, x, y, z);
    }

    private void OnChangeAvatarRotation(int uid, float x, float y, float z)
    {
        AvatarController.Instance.ChangeRotation(uid, x, y, z);
    }

    private void OnChangeAvatarScale(int uid, float x, float y, float z)
    {
        AvatarController.Instance.ChangeScale(uid, x, y, z);
    }

    public void OnRecieveChatHistory(MessageListStatusModel data)
    {
        ChatManager.Instance.SetHistory(data);
    }

    public void OnAddChatMessage(string name, string message, string c_time)
    {
        ChatManager.Instance.AddNewMessage(name, message, c_time);
    }

    private void OnChangeAvatarChromaKeyValue(int uid)
    {
        AvatarController.Instance.SetAvatarChromaKeyValue(uid, WorldManager.GetWorldUserInfo(uid).chromaKey);
    }

    private void OnRecieveAvatarChromaKeyStatus(RecieveCharCmpAvatarStatusModel status)
    {
        // cond 0 stops chroma key and 1 starts it; any other value is ignored.
        if (status.cond == 0)
        {
            AvatarController.Instance.StopAvatarChromakey(status.uid);
        }
        else if (status.cond == 1)
        {
            AvatarController.Instance.StartAvatarChromakey(status.uid);
        }
    }

    public void LogoutTorraRex()
    {
        logoutFlag = true;
        // Only a world logout is started here. With no current world, the flag stays set until the
        // next completed scene unload.
        if (WorldManager.GetCurrentWorldId() > -1)
        {
            WorldController.Instance.LogoutWorld();
        }
    }
}
