/*
 * Takes a client through entering, populating and leaving a world scene. LoginWorld resets the
 * join/leave queues and raises the login event. NewLoadWorldAsync downloads and unzips the world
 * archive, loads its asset bundle and additively loads the bundle's first scene. OnSceneLoaded
 * then makes that scene active, wires the scene managers, spawns the player and the users already
 * present, and rebuilds the UI. Join and leave events that arrive before OnGetWorldUserList are
 * queued and replayed once the list is in. Logout runs through server and chat replies into
 * UnloadWorld, which either returns to the Main scene or logs straight into the next pending
 * world.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorraRex;
using System.IO;
using System;
using System.IO.Compression;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Newtonsoft.Json;
using UnityEngine.UI;
using TorraRex.UI;
using TorraRex.Assets;
using TorraRex.Zip;
using UniRx;
using UniRx.Triggers;
using Cysharp.Threading.Tasks;

namespace TorraRex
{
  public class WorldController : SingletonMonoBehaviour<WorldController>
  {
    [SerializeField] private GameObject worldUI = null;
    [SerializeField] private Button logoutButton = null;
    [SerializeField] private GameObject worldUserListView; // ワールドに参加しているユーザーリスト
    [SerializeField] private GameObject worldUserInfoPrefab; // ワールドに参加しているユーザー情報
    /// <summary>
    /// Gates AddWorldUserInfo and RemoveWorldUserInfo. It is false from each LoginWorld until
    /// OnGetWorldUserList, and while it is false events go to the queues below.
    /// </summary>
    private bool isCompleteGetWorldUserList = false; // ワールドに参加者一覧を取得したか
    /// <summary>
    /// Joins that arrive before the user list is stored; OnGetWorldUserList replays them in arrival
    /// order.
    /// </summary>
    private List<WorldUser> addUserQueueList; // 入室待ちキュー
    private List<WorldUser> removeUserQueueList; // 退室待ちキュー
    /// <summary>
    /// Handle of the running scene unload, polled by UnloadWorld until isDone.
    /// </summary>
    private AsyncOperation _async;
    public static event Action<int> OnLoginWorldEventHandler = null;
    public static event Action<int> OnLogoutWorldEventHandler = null;
    public static event Action OnCompleteUnloadSceneEventHandler = null;
    /// <summary>
    /// Bundle that holds the world scene, kept so OnSceneLoaded can unload it once the scene is in.
    /// </summary>
    private AssetBundle assetBundle = null;
    /// <summary>
    /// シーン上のROOTのTransform
    /// </summary>
    private Transform sceneRootTransform = null;
    /// <summary>
    /// Player (デフォルトのPlayer) のTransform
    /// </summary>
    private Transform playerDefaultTransform = null;
    /// <summary>
    /// 保存・移動を依頼中のワールドオブジェクト (157・158 の返信で確定する)
    /// </summary>
    public WorldItem requestedWorldItem = null;

    /// <summary>
    /// The queues are created here, so LoginWorld and the join/leave handlers rely on Start having
    /// run first.
    /// </summary>
    private void Start()
    {
      this.addUserQueueList = new List<WorldUser>();
      this.removeUserQueueList = new List<WorldUser>();
    }

    /// <summary>
    /// ログイン処理
    /// </summary>
    public void LoginWorld(int wid)
    {
      WorldManager.LoginWorld(wid);
      // The join and leave queues are emptied and the list flag cleared on every login so events
      // from the previous world are not replayed into the new one, and new ones wait for its list.
      this.isCompleteGetWorldUserList = false;
      this.addUserQueueList.Clear();
      this.removeUserQueueList.Clear();
      // Subscribers receive the id WorldManager reports after its LoginWorld call, not wid
      // directly.
      OnLoginWorldEventHandler(WorldManager.GetCurrentWorldId());
    }

    /// <summary>
    /// ワールドシーンをロードする
    /// </summary>
    public void LoadWorld()
    {
      // The async void method returns at its first await, so LoadWorld returns before the download
      // finishes.
      NewLoadWorldAsync();
    }

    /// <summary>
    /// ワールドシーンをロードする
    /// </summary>
    public async void NewLoadWorldAsync()
    {
      string worldPath = WorldManager.GetWorldScenePath() ;
      {
      DateTime lastUpdate = WorldManager.GetWorldChangeDateTime(WorldManager.GetCurrentWorldId()) ;

      WindowController.ProgressBarCreate("ワールドデータダウンロード");

      // Create Trigger
      var progressDone = Observable.EveryUpdate()
                        .Where(_ => ZipManager.webRequestprogress == 1);
      // Subscribe
      this.UpdateAsObservable()
              .Select(x => ZipManager.webRequestprogress)
              .TakeUntil(progressDone)
                  .Subscribe(x => {
                    // Runs once per Update of this component, copying
                    // ZipManager.webRequestprogress into the bar. The stream ends on the first
                    // frame the value equals exactly 1.
                    WindowController.ProgressBarValueChange(x);
                  });
      ZipManager zipManager = new ZipManager() ;
      // Only the first returned path names the scene; the whole array goes to the bundle loader.
      var filePaths = await zipManager.GetUnZipFilePath( worldPath , lastUpdate );
      WindowController.ProgressBarDelete();


      // UnloadWorld later unloads the scene by this stored name.
      WorldManager.SetCurrentSceneName( Path.GetFileNameWithoutExtension( filePaths[0] ) ) ;

      // Ends the second progress stream on the first frame AssetsManager.asyncOperation reports
      // isDone.
      var progressBundleDone = Observable.EveryUpdate()
                        .Where(_ => AssetsManager.asyncOperation.isDone);
      WindowController.ProgressBarCreate("ワールドデータ読み込み中");

      // Subscribe
      this.UpdateAsObservable()
              .Select(x => AssetsManager.assetsRequestprogress )
              .TakeUntil(progressBundleDone)
                  .Subscribe(x => {
                    WindowController.ProgressBarValueChange(x);
                  });

      this.assetBundle = await AssetsManager.GetAssetBundleWithProgress( filePaths ) ;
      WindowController.ProgressBarDelete();
      // Only a streamed scene bundle leads to a scene load; any other bundle leaves the bar
      // deleted and no scene requested.
      if (assetBundle.isStreamedSceneAssetBundle) {
        string[] scenePaths = assetBundle.GetAllScenePaths();
        string sceneName = Path.GetFileNameWithoutExtension( scenePaths[0] ) ;
        // Subscribed before LoadSceneAsync so the additive load's sceneLoaded callback is caught.
        // OnSceneLoaded removes itself on its first call.
        SceneManager.sceneLoaded += OnSceneLoaded;
        UIManager.Instance.SetCenterMessage("ワールド読み込み中…");
        UIManager.Instance.SetProgressBarValue(0f);
        // scene is put into the loadscene only by this line of code
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
      }
      }
    }

    /// <summary>
    /// Coroutine path that downloads the archive to persistentDataPath under its URL file name,
    /// replacing any earlier copy, and hands it to UnzipFile. On a network or HTTP error, it only
    /// prints the error and stops.
    /// </summary>
    IEnumerator LoadWorldAssetBundle()
    {
      WindowController.ProgressBarCreate("ワールドデータ取得中…");


      string url = WorldManager.GetWorldScenePath();
      UnityWebRequest request = UnityWebRequest.Get(url);
      yield return request.SendWebRequest();
      if (request.isNetworkError || request.isHttpError)
      {
        print(request.error);
      }
      else
      {
        string fileName = Path.GetFileName(url);
        if (File.Exists(Application.persistentDataPath + "/" + fileName) == true)
        {
          File.Delete(Application.persistentDataPath + "/" + fileName);
        }
        string path = Application.persistentDataPath + "/" + Path.GetFileName(url);
        File.WriteAllBytes(path, request.downloadHandler.data);
        Debug.Log(">>>>>>> " + Application.persistentDataPath);
        Debug.Log(">>>>>>> " + path);
        UnzipFile(path);
      }
    }
    /// <summary>
    /// Deletes the earlier extracted bundle, .manifest and .meta files, because the two-argument
    /// ZipFile.ExtractToDirectory throws IOException rather than overwrite. Any IOException is
    /// logged and ends the load. The scene name comes from the archive name, so "maps/forest.zip"
    /// gives "forest".
    /// </summary>
    private void UnzipFile(string path)
    {
      try
      {
        string dirPath = Path.GetDirectoryName(path);
        string fileName = Path.GetFileName(path);
        string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
        WorldManager.SetCurrentSceneName(fileNameWithoutExtension);
        if (File.Exists(Application.persistentDataPath + "/" + fileNameWithoutExtension) == true)
        {
          File.Delete(Application.persistentDataPath + "/" + fileNameWithoutExtension);
        }
        if (File.Exists(Application.persistentDataPath + "/" + fileNameWithoutExtension + ".manifest") == true)
        {
          File.Delete(Application.persistentDataPath + "/" + fileNameWithoutExtension + ".manifest");
        }
        if (File.Exists(Application.persistentDataPath + "/" + fileNameWithoutExtension + ".meta") == true)
        {
          File.Delete(Application.persistentDataPath + "/" + fileNameWithoutExtension + ".meta");
        }
        ZipFile.ExtractToDirectory(dirPath + "/" + fileName, dirPath);
        StartCoroutine(LoadAssetBundleData(dirPath + "/" + fileNameWithoutExtension));
      }
      catch (IOException e)
      {
        Debug.Log(e);
      }
    }

    /// <summary>
    /// AssetBundleの読み込み
    /// </summary>
    /// <param name="path">ファイルパス</param>
    private IEnumerator LoadAssetBundleData(string path)
    {
      UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle("file://" + path);
      UnityWebRequestAsyncOperation operation = request.SendWebRequest();
      while (!operation.isDone)
      {
        // The bar is fed the operation each frame until it is done, then once more after end of
        // frame so it shows the final value.
        WindowController.ProgressBarValueChange(operation);
        yield return null;
      }
      yield return new WaitForEndOfFrame();
      WindowController.ProgressBarValueChange(operation);
      if (request.isNetworkError || request.isHttpError)
      {
        print(request.error);
      }
      else
      {
        assetBundle = DownloadHandlerAssetBundle.GetContent(request);
        if (assetBundle.isStreamedSceneAssetBundle)
        {
          string[] scenePaths = assetBundle.GetAllScenePaths();
          string sceneName = Path.GetFileNameWithoutExtension(scenePaths[0]);
          SceneManager.sceneLoaded += OnSceneLoaded;
          UIManager.Instance.SetCenterMessage("ワールド読み込み中…");
          UIManager.Instance.SetProgressBarValue(0f);
          AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
          while (!asyncLoad.isDone)
          {
            // LoadSceneAsync progress stays at 0.9 until activation, so dividing by 0.9 maps it
            // onto 0–1: 0.45 shows as 0.5, and 0.9 shows as 1.
            UIManager.Instance.SetProgressBarValue(Mathf.Clamp01(asyncLoad.progress / 0.9f));
            yield return null;
          }
          yield return new WaitForEndOfFrame();
        }
      }
    }
    /// <summary>
    /// Unsubscribes itself first so it handles one load only. It makes the new scene active so
    /// later new objects are created in it, and unloads the bundle with false so the loaded scene
    /// objects stay.
    /// </summary>
    private void OnSceneLoaded(Scene i_loadedScene, LoadSceneMode i_mode)
    {
      SceneManager.sceneLoaded -= OnSceneLoaded;
      WindowController.ProgressBarDelete();
      SceneManager.SetActiveScene(i_loadedScene);
      assetBundle.Unload(false);
      // The world scene must have a root-level object named ROOT; without it, an error window is
      // shown and the world is logged out.
      if (GameObject.Find("/ROOT") != null)
      {
        sceneRootTransform = GameObject.Find("/ROOT").transform;
        // Scene lookups for spawn points and teleporters run before the player avatar is spawned,
        // and SetPlayerParent receives ROOT before SpawnPlayerAvatar runs.
        SpawnPointManager.Instance.FindSpawnPoint();
        TeleportManager.Instance.FindTeleporter();
        WorldTeleportManager.Instance.FindWorldTeleporter();
        GetCurrentWorldItemList();
        AvatarController.Instance.ShowPlayerCamera();
        this.playerDefaultTransform = GameObject.Find("/Main").transform;
        AvatarController.Instance.SetPlayerParent(this.sceneRootTransform);
        AvatarController.Instance.SpawnPlayerAvatar();
        CameraManager.Instance.SetSceneLensFlareAtlas();
        // Other present users are spawned before the local user's own list entry is created;
        // ShowAlreadyExistsUsers skips the own uid by its explicit uid check.
        ShowAlreadyExistsUsers();
        var obj = Instantiate(worldUserInfoPrefab, worldUserListView.transform,false);
        var uid = UserManager.GetMyUID();
        obj.name = uid.ToString();
        WorldUserInfo worldUserInfo = obj.GetComponent<WorldUserInfo>();
        worldUserInfo.SetUserName(WorldManager.GetWorldUserName(uid));
        WorldManager.AddWorldUser(uid, worldUserInfo);
        CommunicationManager.Instance.GetMessageList(WorldManager.GetCurrentWorldId(), 0, 100);
        WebPanelManager.Instance.FindWebPanel();
        VideoPanelManager.Instance.FindVideoPanel();
        WorldCloudManager.Instance.FindWorldCloud();

        // UI周りの整理
        WindowController.AlertDelete();
        Canvas cvs = GameObject.Find("Canvas").GetComponent<Canvas>();
        WindowController.DeleteWindow("BackGroundCanvas");
        WindowController.MainWindowsCreate();

        UIManager.Instance.ShowLogoutUI();
        // input動作切り替え
        SWInputManager.SetInputMode(InputMode.PLAYER_MOVE);
      }
      else
      {
        Debug.Log("シーンに /ROOT がありません。");
        UIManager.Instance.ShowErrorWindow("シーンに /ROOT がありません。", ErrorWindowNButtonType.OK);
        LogoutWorld();
      }
    }

    public void LogoutWorld()
    {
      int worldId = WorldManager.GetCurrentWorldId();
      if (worldId > -1)
      {
        OnLogoutWorldEventHandler(worldId);
      }
    }

    /// <summary>
    /// ワールドサーバーからワールドログアウト処理の結果を受け取ったとき
    /// </summary>
    public void OnLogoutWorldServer()
    {
      worldUI.SetActive(false);
      MassiveCloudsController.Instance.MassiveCloudsOFF();
    }

    /// <summary>
    /// チャットサーバーからワールドログアウト処理の結果を受信したとき
    /// </summary>
    public void OnCompleteLogoutWorldChat()
    {
      // Each user's UI object is destroyed before ClearWorldUserList drops the references needed
      // to reach it; the scene unload starts only after both lists are cleared.
      foreach (var worldUserInfo in WorldManager.GetWorldUserList())
      {
        Destroy(worldUserInfo.Value.gameObject);
      }
      WorldManager.ClearWorldUserList();
      WorldManager.ClearCurrentWorldItem();
      StartCoroutine(UnloadWorld());
    }

    /// <summary>
    /// シーンのアンロード
    /// </summary>
    private IEnumerator UnloadWorld()
    {
      var sceneName = WorldManager.GetCurrentSceneName();
      Debug.Log("UnloadWorld: " + sceneName);
      // シーンのアンロードが完了すると、終了フラグがON
      _async = SceneManager.UnloadSceneAsync(sceneName);

      while (_async.isDone == false)
      {
        yield return 0;
      }
      // A next world id of 0 means none is pending, so the Main scene becomes active. Otherwise
      // the id is reset to 0 before LoginWorld, so a later unload of that world returns to Main
      // unless a new id is set.
      Resources.UnloadUnusedAssets();
      int worldId = UserManager.GetMyNextWorldId();
      if (worldId == 0)
      {
        OnCompleteUnloadSceneEventHandler();
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("Main"));
      }
      else
      {
        WindowController.AlertDelete();
        UserManager.SetMyNextWorldNo(0);
        LoginWorld(worldId);
      }
    }

    /// <summary>
    /// ログインの準備ができ、ワールドユーザー一覧情報を取得する
    /// </summary>
    public void OnLoginWorldServer()
    {
      GetWorldUserList();
    }

    /// <summary>
    /// ワールドのユーザー一覧情報取得処理
    /// </summary>
    public void GetWorldUserList()
    {
      int worldId = WorldManager.GetCurrentWorldId();
      CommunicationManager.Instance.GetWorldUserList(worldId);
    }
    /// <summary>
    /// ワールドユーザー一覧取得処理の完了イベントハンドラ
    /// </summary>
    public void OnGetWorldUserList(WorldUserListStatusModel data)
    {
      // The list is stored and the flag set before the queues are replayed, so each replayed event
      // takes the immediate path. Joins replay before leaves, so a user queued in both ends up
      // removed. The queues are emptied only by LoginWorld.
      worldUI.SetActive(true);
      // ワールドのユーザー一覧情報を保存
      WorldManager.SetWorldUserInfo(data);
      isCompleteGetWorldUserList = true;
      // 入室待ちのユーザーを追加
      foreach (WorldUser user in addUserQueueList)
      {
        AddWorldUserInfo(user);
      }
      foreach (WorldUser user in removeUserQueueList)
      {
        RemoveWorldUserInfo(user);
      }
    }

    /// <summary>
    /// Spawns an avatar and a list entry for each stored user who is not the local user, is marked
    /// is_exist and has no list entry yet. An empty aid picks the SpawnAvatar overload without an
    /// avatar id. A second run adds nothing, since users with an entry are skipped.
    /// </summary>
    public void ShowAlreadyExistsUsers()
    {
      Dictionary<int, WorldUser> worldUserInfoList = WorldManager.GetWorldUserInfoList();
      foreach (KeyValuePair<int, WorldUser> kvp in worldUserInfoList)
      {
        if (UserManager.GetMyUID() != kvp.Value.uid && kvp.Value.is_exist)
        {
          User user = WorldManager.WorldUserToUser(kvp.Value);
          if (!WorldManager.GetWorldUserList().ContainsKey(user.uid))
          {
            WorldUser worldUserInfo = worldUserInfoList[user.uid];
            string aid = worldUserInfo.aid;
            Vector3 pos = new Vector3(worldUserInfo.x, worldUserInfo.y, worldUserInfo.z);
            Vector3 rot = new Vector3(worldUserInfo.rx, worldUserInfo.ry, worldUserInfo.rz);
            Vector3 scale = new Vector3(worldUserInfo.sx, worldUserInfo.sy, worldUserInfo.sz);
            if (aid == "")
            {
              AvatarController.Instance.SpawnAvatar(user, pos, rot, scale);
            }
            else
            {
              AvatarController.Instance.SpawnAvatar(user, aid, pos, rot, scale);
            }
            var obj = Instantiate(worldUserInfoPrefab, worldUserListView.transform, false);
            obj.name = user.uid.ToString();
            WorldUserInfo w = obj.GetComponent<WorldUserInfo>();
            w.SetUserName(user.user_name);
            WorldManager.AddWorldUser(user.uid, w);
          }
        }
      }
    }

    /// <summary>
    /// ワールドに入室したユーザー情報を追加
    /// </summary>
    public void AddWorldUserInfo(WorldUser worldUser)
    {
      Debug.Log(worldUser.user_name + "さんが入室しました");
      // ワールドのユーザー一覧情報を取得していないときは待ちキューに入れる
      if (!isCompleteGetWorldUserList)
      {
        // すでにこのワールドに入室しているユーザーか
        if (WorldManager.IsExistWorldUser(worldUser.uid))
        {
          // Before the list arrives, only a user WorldManager already reports as present is
          // queued; any other join is dropped.
          addUserQueueList.Add(worldUser);
        }
      }
      // ワールドのユーザー一覧情報取得後はすぐにアバターを生成する
      else
      {
        // After the list: AddUser stores and spawns an unknown uid. A known uid not marked present
        // is marked, listed and spawned. A known uid already present is ignored, so duplicate
        // joins do nothing.
        if (!WorldManager.GetWorldUserInfoList().ContainsKey(worldUser.uid))
        {
          AddUser(worldUser);
        }
        else
        {
          // すでにこのワールドに入室しているユーザーか
          if (!WorldManager.IsExistWorldUser(worldUser.uid))
          {
            // いなければ入室処理
            WorldManager.SetWorldUserExist(worldUser.uid, true);
            AddUserToList(worldUser);
            User user = WorldManager.WorldUserToUser(worldUser);
            Vector3 pos = new Vector3(worldUser.x, worldUser.y, worldUser.z);
            Vector3 rot = new Vector3(worldUser.rx, worldUser.ry, worldUser.rz);
            Vector3 scale = new Vector3(worldUser.sx, worldUser.sy, worldUser.sz);
            if (worldUser.aid == "")
            {
              AvatarController.Instance.SpawnAvatar(user, pos, rot, scale);
            }
            else
            {
              AvatarController.Instance.SpawnAvatar(user, worldUser.aid, pos, rot, scale);
            }
          }
        }
      }
    }

    /// <summary>
    /// Reached only for uids missing from the info list. It stores the info first, spawns the
    /// avatar, then adds the list entry.
    /// </summary>
    private void AddUser(WorldUser worldUser)
    {
      WorldManager.AddWorldUserInfoList(worldUser.uid, worldUser);
      User user = WorldManager.WorldUserToUser(worldUser);
      Vector3 pos = new Vector3(worldUser.x, worldUser.y, worldUser.z);
      Vector3 rot = new Vector3(worldUser.rx, worldUser.ry, worldUser.rz);
      Vector3 scale = new Vector3(worldUser.sx, worldUser.sy, worldUser.sz);
      if (worldUser.aid == "")
      {
        AvatarController.Instance.SpawnAvatar(user, pos, rot, scale);
      }
      else
      {
        AvatarController.Instance.SpawnAvatar(user, worldUser.aid, pos, rot, scale);
      }
      AddUserToList(worldUser);
    }

    /// <summary>
    /// The entry object is named by uid, and WorldManager.AddWorldUser keys it by the same uid, so
    /// RemoveWorldUserInfo and OnChangeVoiceChatStatus can find it.
    /// </summary>
    private void AddUserToList(WorldUser worldUser)
    {
      // ユーザーのUIリスト情報生成
      var g = Instantiate(worldUserInfoPrefab, worldUserListView.transform, false);
      g.name = worldUser.uid.ToString();
      WorldUserInfo worldUserInfo = g.GetComponent<WorldUserInfo>();
      worldUserInfo.SetUserName(worldUser.user_name);
      WorldManager.AddWorldUser(worldUser.uid, worldUserInfo);
    }

    /// <summary>
    /// ワールドから退室したユーザー情報を更新
    /// </summary>
    public void RemoveWorldUserInfo(WorldUser worldUser)
    {
      User user = WorldManager.WorldUserToUser(worldUser);
      Debug.Log(user.user_name + "さんが退室しました");
      // ワールドのユーザー一覧情報を取得していないときは待ちキューに入れる
      if (!isCompleteGetWorldUserList)
      {
        // Unlike joins, leaves are queued without any presence check.
        removeUserQueueList.Add(worldUser);
      }
      // ワールドのユーザー一覧情報取得後はすぐにアバターを破棄する
      else
      {
        // Unknown uids are ignored. The info stays in the info list with is_exist false, so a
        // later rejoin takes the known-user branch of AddWorldUserInfo.
        if (WorldManager.GetWorldUserInfoList().ContainsKey(user.uid))
        {
          // ユーザー管理リストから削除
          var worldUserList = WorldManager.GetWorldUserList();
          if (worldUserList.ContainsKey(user.uid) && worldUserList[user.uid].gameObject != null)
          {
            Destroy(worldUserList[user.uid].gameObject);
          }
          // メモリ管理情報を削除
          WorldManager.RemoveWorldUser(user.uid);
          WorldManager.SetWorldUserExist(user.uid, false);
          AvatarController.Instance.DeSpawnAvatar(user);
        }
      }
    }

    #region ワールドオブジェクト管理

    public void GetCurrentWorldItemList()
    {
      int worldId = WorldManager.GetCurrentWorldId();
      CommunicationManager.Instance.GetWorldItemList(worldId);
    }

    /// <summary>
    /// 作成
    /// </summary>
    public void AddWorldItem(int iid, float x, float y, float z, float rx, float ry, float rz)
    {
      int worldId = WorldManager.GetCurrentWorldId();
      // No wiid is set here; OnCompleteAddWorldItem stores the item under the wiid it receives.
      requestedWorldItem = new WorldItem { iid = iid, x = x, y = y, z = z, rx = rx, ry = ry, rz = rz };
      CommunicationManager.Instance.SaveWorldItem(worldId, iid, x, y, z, rx, ry, rz);
    }
    /// <summary>
    /// ワールドオブジェクト作成処理の完了イベントハンドラ
    /// </summary>
    public void OnCompleteAddWorldItem(int wiid, WorldItem item)
    {
      WorldManager.AddCurrentWorldItem(wiid, item);
    }

    /// <summary>
    /// ワールドオブジェクト削除処理
    /// </summary>
    public void RemoveWorldItem(int wiid)
    {
      int worldId = WorldManager.GetCurrentWorldId();
      CommunicationManager.Instance.DeleteWorldItem(worldId, wiid, 1);
    }
    /// <summary>
    /// ワールドオブジェクト削除処理の完了イベントハンドラ
    /// </summary>
    public void OnCompleteDeleteWorldItem(int wiid)
    {
      
      WorldManager.RemoveCurrentWorldItem(wiid);
    }

    /// <summary>
    /// ワールドオブジェクト移動処理
    /// </summary>
    public void MoveWorldItem(int wiid, float x, float y, float z, float rx, float ry, float rz)
    {
      int worldId = WorldManager.GetCurrentWorldId();
      // The wiid must already be among the current world items; a missing one leaves item null and
      // the next line throws.
      WorldItem item = WorldManager.GetCurrentWorldItem(wiid);
      // Copies every descriptive field of the stored item and swaps in the new position and
      // rotation.
      requestedWorldItem = new WorldItem { wiid = wiid, iid = item.iid, fid = item.fid, file_name = item.file_name, file_len = item.file_len, file_time = item.file_time, thumb = item.thumb, link = item.link, item_type = item.item_type, url = item.url, x = x, y = y, z = z, rx = rx, ry = ry, rz = rz };
      CommunicationManager.Instance.MoveWorldItem(worldId, wiid, 0, x, y, z, rx, ry, rz);
    }
    /// <summary>
    /// ワールドオブジェクト移動処理の完了イベントハンドラ
    /// </summary>
    public void OnCompleteMoveWorldItem(int wiid, WorldItem item)
    {
      // Removing then adding replaces the stored entry under the same wiid.
      WorldManager.RemoveCurrentWorldItem(wiid);
      WorldManager.AddCurrentWorldItem(wiid, item);
    }

    /// <summary>
    /// Only item_type 0 files whose extension is exactly ".txt" or ".text" get an icon;
    /// Path.GetExtension keeps case, so "notes.TXT" is skipped. The icon is placed at the given
    /// position and Euler rotation, with no parent, and is not tracked.
    /// </summary>
    public void DispWorldItem(int wiid, int iid, float x, float y, float z, float rx, float ry, float rz)
    {
      WorldItem worldItem = WorldManager.GetCurrentWorldItem(wiid);
      if (worldItem != null)
      {
        if (worldItem.item_type == 0)
        {
          string extension = Path.GetExtension(worldItem.file_name);
          if (extension == ".txt" || extension == ".text")
          {
            GameObject txtObj = Instantiate(Resources.Load("Items/3DIcon/TextFile") as GameObject);
            txtObj.transform.position = new Vector3(x, y, z);
            txtObj.transform.rotation = Quaternion.Euler(new Vector3(rx, ry, rz));
          }
        }
      }
    }
    #endregion
    #region global key value store

    /// <summary>
    /// ワールド変数の保存
    /// </summary>
    public void SaveWorldKeyValue()
    {
      int worldId = WorldManager.GetCurrentWorldId();
      // A negative world id skips the request, as in LogoutWorld; the global variants below have
      // no such check.
      if (worldId > -1)
      {
        CommunicationManager.Instance.SaveWorldKeyValue(worldId);
      }
    }

    /// <summary>
    /// ワールド変数の取得
    /// </summary>
    public void GetworldKeyValue()
    {
      int worldId = WorldManager.GetCurrentWorldId();
      if (worldId > -1)
      {
        CommunicationManager.Instance.GetWorldKeyValue(worldId);
      }
    }

    /// <summary>
    /// ワールド変数の削除
    /// </summary>
    public void DeleteworldKeyValue()
    {
      int worldId = WorldManager.GetCurrentWorldId();
      if (worldId > -1)
      {
        CommunicationManager.Instance.DeleteworldKeyValue(worldId);
      }
    }

    /// <summary>
    /// グローバル変数を保存する
    /// </summary>
    public void SaveGlobalKeyValue()
    {
      CommunicationManager.Instance.SaveGlobalKeyValue();
    }

    /// <summary>
    /// グローバル変数を取得する
    /// </summary>
    public void GetGlobalKeyvalue()
    {
      CommunicationManager.Instance.GetGlobalKeyValue();
    }

    /// <summary>
    /// グローバル変数を削除する
    /// </summary>
    public void DeleteGlobalKeyValue()
    {
      CommunicationManager.Instance.DeleteGlobalKeyValue();
    }
    #endregion
    
    public void GetMessageList()
    {
      CommunicationManager.Instance.GetMessageList(WorldManager.GetCurrentWorldId(), 1, 100);
    }

    #region ワールドチャット

    /// <summary>
    /// ワールドメッセージを送ります (テキスト)
    /// </summary>
    public void SendText(string message)
    {
      int worldId = WorldManager.GetCurrentWorldId();
      CommunicationManager.Instance.SendTxt(worldId, message);
    }

    public void SendMsg(string message)
    {
      int worldId = WorldManager.GetCurrentWorldId();
      CommunicationManager.Instance.SendMsg(worldId, message);
    }

    #endregion

    public void OnChangeVoiceChatStatus(int uid, bool flag)
    {
      Dictionary<int, WorldUserInfo>worldUserList = WorldManager.GetWorldUserList();
      // Uids without a list entry are ignored.
      if (worldUserList.ContainsKey(uid))
      {
        worldUserList[uid].SetVoiceStatus(flag);
      }
    }

    /// <summary>
    /// Null until a world scene with a root-level ROOT has loaded, and not reset by the logout
    /// path.
    /// </summary>
    public Transform GetSceneRootTransform()
    {
      return sceneRootTransform;
    }

    /// <summary>
    /// Handles a socket disconnect the same way as a user logout.
    /// </summary>
    private void OnSocketDisconnect()
    {
      LogoutWorld();
    }
  }
}
