/*
 * Spawns, loads, moves, animates and removes user avatars in a shared world, keeping per-user
 * state in AvatarManager keyed by uid. A spawn first instantiates a shell object and registers it.
 * It then loads the model prefab from the AvatarManager cache or from an unzipped asset bundle.
 * Finally DispAvatar instantiates the model under the shell and registers its Animator. The own
 * avatar lives under the player container, which carries the Rigidbody and PlayerController, while
 * other users' avatars go under otherPlayer. Local animation changes are sent through
 * CommunicationManager, and remote ones arrive through PlayAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using TorraRex.Assets;
using TorraRex.Zip;
using System.Linq;
using Cysharp.Threading.Tasks;
using System.IO.Compression;
using DG.Tweening;

namespace TorraRex
{
    public class AvatarController : SingletonMonoBehaviour<AvatarController>
    {
        /// <summary>
        /// Shell instantiated once per spawned user; it must carry an SWAvatar component, and the
        /// loaded model is later added under it as a child named Model.
        /// </summary>
        [SerializeField]
        private GameObject avatarPrefab;
        /// <summary>
        /// Container for the own avatar; it must carry a Rigidbody and a PlayerController, and its
        /// local transform is what ChangePosition, ChangeRotation, ChangeScale and the teleport
        /// methods set for the own uid.
        /// </summary>
        [SerializeField]
        private GameObject player;
        /// <summary>
        /// Parent for every other user's avatar shell.
        /// </summary>
        [SerializeField]
        private GameObject otherPlayer;

        /// <summary>
        /// Instantiated once per entry in OnRecieveAvatarList; it must have a child named Button
        /// with a Button component.
        /// </summary>
        [SerializeField]
        private GameObject selectAvatarCanvasPrefab;

        [SerializeField]
        private GameObject selectAvatarListView;

        /// <summary>
        /// Must carry a LineRenderer; it is shown with the path corners only while
        /// navMeshDebugDisplayFlag is set.
        /// </summary>
        [SerializeField]
        private GameObject navMeshDebug;
        [SerializeField]
        private bool navMeshDebugDisplayFlag;

        private Animator playerAnimator;

        /// <summary>
        /// Written only by LoadAssetBundleData; LoadAvatarAsync works with its own local variables
        /// of the same name instead.
        /// </summary>
        private AssetBundle assetBundle;

        /// <summary>
        /// Invoked from DispAvatar with the uid after every model is shown, for the own avatar and
        /// for others alike.
        /// </summary>
        public static Action<int> OnChangeAvatarChromaKeyValueEventHandler;

        /// <summary>
        /// Toggled by MyAvatarLookAtCamera and read again in DispAvatar, so a newly loaded own
        /// model gets the same facing.
        /// </summary>
        private bool isMyAvatarLookAtCamera;

        /// <summary>
        /// アバターとカメラの準備
        /// </summary>
        public void ShowPlayerCamera()
        {
            // ChangePlayerAvatar calls this right after DeSpawnPlayerAvatar to undo its camera
            // switch and its hiding of the player container.
            CameraManager.Instance.HideMainCamera();
			player.SetActive(true);
        }

        /// <summary>
        /// 自分のアバター生成
        /// </summary>
        public void SpawnPlayerAvatar()
        {
            // Uses the selected avatar id with changeAvatar false, so the player transform is
            // reset before spawning; gravity is turned on afterwards because DeSpawnPlayerAvatar
            // turns it off.
            this.SpawnPlayerAvatar(AvatarManager.GetSelectMyAvatarId(), false);
            player.GetComponent<Rigidbody>().useGravity = true;
        }

        public void SpawnPlayerAvatar(string aid, bool changeAvatar)
        {
            // A first spawn resets the player to its start transform, while an avatar change keeps
            // the current position.
            if(!changeAvatar)
            {
                player.GetComponent<PlayerController>().ResetPlayerTransform();
            }

            var user = WorldManager.GetMyWorldUserInfo();

            // SpawnAvatar registers the shell in AvatarManager, which is why GetAvatarTransform
            // can find it by uid on the next line.
            this.SpawnAvatar(user, aid);

            var avatarTransform = AvatarManager.GetAvatarTransform(user.uid);
            // SetParent keeps the world pose, so the identity local values below are what actually
            // snap the shell onto the player container.
            avatarTransform.SetParent(player.transform);
            avatarTransform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            avatarTransform.localRotation = Quaternion.identity;
            avatarTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// 自分のアバター消去
        /// </summary>
        public void DeSpawnPlayerAvatar()
        {
            // Removes the own avatar, marks it NOT_EXISTS and hands the view back to the main
            // camera.
            var user = WorldManager.GetMyWorldUserInfo();
            this.DeSpawnAvatar(user);
            AvatarManager.SetPlayerAvatarStatus(SWAvatarStatus.NOT_EXISTS);
            
            // In VR mode the player container stays active and only gravity is turned off.
            if(!VRManager.Instance.GetVRMode())
            {
				player.SetActive(false);
            }
			player.GetComponent<Rigidbody>().useGravity = false;

            // カメラを表示
			CameraManager.Instance.ShowMainCamera();
        }

        /// <summary>
        /// アバター生成
        /// </summary>
        /// <param name="user"></param>
        public void SpawnAvatar(User user)
        {
            // Uses the default avatar id, not the user's selected one.
            this.SpawnAvatar(user, AvatarManager.GetDefaultAvatarId());
        }

        /// <summary>
        /// アバター生成
        /// </summary>
        /// <param name="user"></param>
        /// <param name="aid"></param>
        public void SpawnAvatar(User user, string aid)
        {
            // The spawn point pose is read from SpawnPointManager on each call, so every spawn
            // through this overload starts at the current spawn point.
            Vector3 position = SpawnPointManager.Instance.GetSpawnPointPosition();
            Vector3 rotation = SpawnPointManager.Instance.GetSpawnPointRotation().eulerAngles;
            Vector3 scale = Vector3.one;

            this.SpawnAvatar(user, aid, position, rotation, scale);
        }

        /// <summary>
        /// アバター生成
        /// </summary>
        /// <param name="user"></param>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="scale"></param>
        public void SpawnAvatar(User user, Vector3 position, Vector3 rotation, Vector3 scale)
        {
            this.SpawnAvatar(user, AvatarManager.GetDefaultAvatarId(), position, rotation, scale);
        }

        /// <summary>
        /// アバター生成
        /// </summary>
        /// <param name="user"></param>
        /// <param name="aid"></param>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="scale"></param>
        public void SpawnAvatar(User user, string aid, Vector3 position, Vector3 rotation, Vector3 scale)
        {
            var uid = user.uid;
            var avatarObj = Instantiate(avatarPrefab);
            // The shell is named after the uid; for example, uid 42 gives an object named 42.
            avatarObj.name = uid.ToString();

            //アバターに名前を登録
            string username = WorldManager.GetWorldUserName(uid);

            // アバターオブジェクトに
            // アバター名
            // uid
            // worldId
            // をセット

            var avatarScript = avatarObj.GetComponent<SWAvatar>();
            avatarScript.SetUserName(username);
            avatarScript.SetUid(uid);
            var worldId = WorldManager.GetCurrentWorldId();
            avatarScript.SetWorldId(worldId);

            Debug.Log("アバター表示：" + uid);

            // Registering before the load starts lets GetAvatarInfo, GetAvatarTransform and the
            // loaders find this user by uid.
            AvatarManager.SetSpawnAvatarInfo(uid, avatarScript, avatarObj);
            var avatarInfo = AvatarManager.GetAvatarInfo(uid);

            // Starting at Stand means PlayerWalkAnimation sends nothing until the speed first
            // reaches 0.1.
            avatarInfo.currentAnimation = "Stand";
            avatarInfo.currentAvatarId = aid;
            Debug.Log(">>>>>>> " + aid);
            Debug.Log("アバターID：" + avatarInfo.currentAvatarId);

            // If no avatar file exists for aid, the shell stays registered without a model and,
            // for another user, stays unparented at its prefab pose.
            if (AvatarManager.IsAvatarFileExist(aid))
            {
                string currentAvatarPath = AvatarManager.GetAvatarPath(aid);

                if (user.uid == UserManager.GetMyUID())
                {
                    // The position, rotation and scale arguments are not applied for the own uid;
                    // when called from SpawnPlayerAvatar, the shell is parented under player right
                    // after this returns.
                    LoadAvatarAsync(aid, uid, currentAvatarPath, avatarObj.transform);
                }
                else
                {
                    // The shell has no parent yet, so these local values are world values, and
                    // SetParent below keeps that world pose under otherPlayer.
                    avatarObj.transform.localPosition = position;
                    avatarObj.transform.localRotation = Quaternion.Euler(rotation);
                    avatarObj.transform.localScale = scale;

                    avatarObj.transform.SetParent(otherPlayer.transform);

                    // LoadAvatarAsync is async void, so this call returns at its first await; with
                    // a cached prefab the model is already shown by then.
                    LoadAvatarAsync(aid, uid, currentAvatarPath, avatarObj.transform);
                }
            }
        }

        private void Start()
        {
        }

        /// <summary>
        /// Loads the model prefab for aid and shows it under t through DispAvatar. The cache key is
        /// the path's file name without extension; for example, a path ending in abc.zip uses abc,
        /// which is also the asset name loaded from the bundle. Being async void, it passes no
        /// exception back to its caller.
        /// </summary>
        private async void LoadAvatarAsync(string aid, int uid, string currentAvatarPath, Transform t)
        {
            Debug.Log("LoadAvatar: " + currentAvatarPath);
            // Status is set to LOADING for any uid, but DispAvatar sets EXISTS again only for the
            // own uid.
            AvatarManager.SetPlayerAvatarStatus(SWAvatarStatus.LOADING);

            // キャッシュ
            string filename = Path.GetFileNameWithoutExtension(currentAvatarPath);

            GameObject prefab = AvatarManager.GetAvatarPrefab(filename);
            // A cache hit shows the model synchronously, with no await.
            if (prefab != null)
            {
				DispAvatar(uid, prefab, t);
            }
            else
            {
                /*
                 *アバター更新日時は その年月日時分秒で表すものとする(20XXXXXXXX）
                    ローカルストレージに 保存している　アバター更新日時よりも
                    DBの アバター更新日時が新しかった場合は、
                    ローカルではなくサーバーからアバターを取得する。
                    （アバター保存時はアバターIDと同じフィルそ名で保存）

                    ローカルストレージにアバターが保存されていない場合も、サーバから取得する。


                */
                System.DateTime avatarDateTime = AvatarManager.GetAvatarChangeDateTime(aid);

                ZipManager zipManager = new ZipManager();
                List<string> unzipfilelist = await zipManager.GetUnZipFilePath(currentAvatarPath, avatarDateTime);

                // アセットバンドル読み込み         
                AssetsManager assetsManager = new AssetsManager();
                AssetBundle assetBundle = await assetsManager.GetAssetBundle(unzipfilelist);

                if (assetBundle != null)
                {
                    var obj = assetBundle.LoadAsset<GameObject>(filename);
                    // Caching before display lets later spawns with the same file name skip the
                    // unzip and bundle load.
                    AvatarManager.AddAvatarPrefabList(filename, obj);
                    Debug.Log("Avatarprefab: " + obj.name);
                    // Unload(false) releases the bundle but keeps the loaded prefab, so the cached
                    // object stays usable.
                    assetBundle.Unload(false);

                    DispAvatar(uid, obj, t);
                }
                else
                {
                    // 不正なアセットバンドルを削除
                    AssetsManager.DeleteOldAssetbundle(currentAvatarPath);

                    //再度挑戦.
                    ZipManager zipManager2 = new ZipManager();
                    // After a null bundle and deletion of the stored one, the unzip runs again
                    // without the change date and the load is repeated once; no third attempt
                    // follows.
                    var unzipfilelist2 = await zipManager2.GetUnZipFilePath(currentAvatarPath);
                    Debug.Log("pathCount: " + unzipfilelist2.Count);

                    AssetsManager assetsManager2 = new AssetsManager();
                    AssetBundle assetBundle2 = await assetsManager2.GetAssetBundle(unzipfilelist2);
                     
                    Debug.Log("reasset: " + assetBundle2.name);
                    var obj2 = assetBundle2.LoadAsset<GameObject>(filename);

                    AvatarManager.AddAvatarPrefabList(filename, obj2);
                    Debug.Log("Avatarprefab: " + obj2.name);
                    assetBundle2.Unload(false);

                    DispAvatar(uid, obj2, t);
                }
            }
        }

        /// <summary>
        /// アバター消去
        /// </summary>
        /// <param name="user"></param>
        public void DeSpawnAvatar(User user)
        {
            // The registry entry is dropped whether or not an object was found for the uid.
            GameObject avatarObj = AvatarManager.GetAvatarObject(user.uid);

            if (avatarObj != null)
            {
                Destroy(avatarObj);
            }

            AvatarManager.RemoveAvatarList(user.uid);
        }

        /// <summary>
        /// 全アバター消去
        /// </summary>
        public void DeSpawnAllAvatar()
        {
            // Objects are destroyed inside the loop and the dictionary is cleared after it,
            // because changing a Dictionary while foreach enumerates it throws.
            Dictionary<int, SWAvatarInfo> avatarList = AvatarManager.GetAvatarList();

            foreach (KeyValuePair<int, SWAvatarInfo> pair in avatarList)
            {
                GameObject avatarObj = pair.Value.avatarObject;

                if (avatarObj != null)
                {
                    Destroy(avatarObj);
                }
            }

            avatarList.Clear();
        }

        /// <summary>
        /// アバターの座標変更
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void ChangePosition(int uid, float x, float y, float z)
        {
            // 自分じゃない Other のアバターの座標変更
            if (uid != UserManager.GetMyUID())
            {
                // For another uid the update goes to its SWAvatar and is ignored when none is
                // registered; for the own uid the player container moves, carrying the avatar
                // parented under it.
                SWAvatar avatarScript = AvatarManager.GetAvatar(uid);

                if (avatarScript != null)
                {
                    avatarScript.ChangePosition(x, y, z);
                }
            }
            else
            {
                Vector3 position = new Vector3(x, y, z);
                player.transform.localPosition = position;
            }
        }

        /// <summary>
        /// アバターの回転変更
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void ChangeRotation(int uid, float x, float y, float z)
        {

            //自分じゃない Other のアバターの回転変更
            if (uid != UserManager.GetMyUID())
            {
                SWAvatar avatarScript = AvatarManager.GetAvatar(uid);

                if (avatarScript != null)
                {
                    avatarScript.ChangeRotation(x, y, z);

                }
            }
            else
            {
                // Euler angles in degrees; for example, (0, 90, 0) turns the player container a
                // quarter turn about Y.
                Quaternion quat = Quaternion.Euler(x, y, z);
                player.transform.localRotation = quat;
            }
        }


        /// <summary>
        /// アバターの拡縮変更
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void ChangeScale(int uid, float x, float y, float z)
        {
            // 自分じゃない Other のアバターの拡縮変更
            if (uid != UserManager.GetMyUID())
            {
                SWAvatar avatarScript = AvatarManager.GetAvatar(uid);

                if (avatarScript != null)
                {
                    avatarScript.ChangeScale(x, y, z);
                }
            }
            else
            {
                // For the own uid the whole player container is scaled, together with every child
                // under it.
                Vector3 scale = new Vector3(x, y, z);
                player.transform.localScale = scale;
            }
        }

        /// <summary>
        /// ユーザーの座標を保存
        /// </summary>
        /// <param name="uid"></param>
        public void SavePosition(int uid)
        {
            int worldId = WorldManager.GetCurrentWorldId();

            // The world-space position of the avatar shell is sent; nothing is sent when no object
            // is registered for uid.
            GameObject avatarObj = AvatarManager.GetAvatarObject(uid);

            if (avatarObj != null)
            {
                //ワールドからみたX座標、Y座標、Z座標を計算
                var t = avatarObj.transform;

                float x = t.position.x;
                float y = t.position.y;
                float z = t.position.z;

                CommunicationManager.Instance.SavePosition(uid, worldId, x, y, z);
            }
        }

        /// <summary>
        /// ユーザーの回転を保存
        /// </summary>
        /// <param name="uid"></param>
        public void SaveRotation(int uid)
        {
            int worldId = WorldManager.GetCurrentWorldId();

            GameObject avatarObj = AvatarManager.GetAvatarObject(uid);

            if (avatarObj != null)
            {
                var t = avatarObj.transform;

                // eulerAngles are world-space and lie in the 0 to 360 range, so a rotation of -90
                // about Y is sent as 270.
                float x = t.eulerAngles.x;
                float y = t.eulerAngles.y;
                float z = t.eulerAngles.z;

                CommunicationManager.Instance.SaveRotation(uid, worldId, x, y, z);
            }
        }


        /// <summary>
        /// ユーザーの拡縮を保存
        /// </summary>
        /// <param name="uid"></param>
        public void SaveScale(int uid)
        {
            int worldId = WorldManager.GetCurrentWorldId();

            GameObject avatarObj = AvatarManager.GetAvatarObject(uid);
            if (avatarObj != null)
            {
                var t = avatarObj.transform;

                // Scale is sent as localScale, while position and rotation are sent in world
                // space; for the own avatar this is the shell's scale, which SpawnPlayerAvatar
                // sets to one.
                float x = t.localScale.x;
                float y = t.localScale.y;
                float z = t.localScale.z;

                CommunicationManager.Instance.SaveScale(uid, worldId, x, y, z);
            }
        }

        /// <summary>
        /// PlayerのNavMesh開始
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pos"></param>
        public void StartPlayerNavMesh(string name, Vector3 pos)
        {
            // Computes a NavMesh path from the player's local position to pos and tweens the
            // player along its corners.
            Debug.Log("StartPlayerNavMesh");
            // NavMeshの計算
            NavMeshPath path = new NavMeshPath();
            player.GetComponent<PlayerController>().SetTargetTeleporterName(name);
            NavMesh.CalculatePath(player.transform.localPosition, pos, NavMesh.AllAreas, path);

            // CalculatePath gives no corners when no path is found, and then input mode, physics
            // and animation are left untouched.
            if (path.corners.Length != 0)
            {

                //プレイヤーの入力を操作モードからAuto Moveに変更
                SWInputManager.SetInputMode(InputMode.AUTO_MOVE);

                //Gravityをオフにする
                var rigidbody = player.GetComponent<Rigidbody>();
                // Gravity off and kinematic on keep physics from acting on the body while the
                // tween moves the transform; StopPlayerNavMesh restores both.
                rigidbody.useGravity = false;

                //isKinematicはOn
                rigidbody.isKinematic = true;

                //NavMeshの計算結果を表示
                if (navMeshDebugDisplayFlag)
                {
                    navMeshDebug.SetActive(true);
                    // positionCount is set before SetPositions so the line has exactly one point
                    // per corner.
                    navMeshDebug.GetComponent<LineRenderer>().positionCount = path.corners.Length;
                    navMeshDebug.GetComponent<LineRenderer>().SetPositions(path.corners);
                }

                //Walkモーションを開始
                PlayerWalkAnimation(1);

                //移動
                float totalTimeToReachCorners = 0;
                // Summing the corner-to-corner distances and using the sum as the duration in
                // seconds gives one unit per second; for example, corners (0,0,0), (3,0,4) and
                // (3,0,10) give 5 + 6 = 11 seconds.
                for (int i = 1; i < path.corners.Length; i++)
                {
                    totalTimeToReachCorners += Vector3.Distance(path.corners[i - 1], path.corners[i]);
                }
                player.transform.DOPath(
                    path.corners,
                    totalTimeToReachCorners,
                    PathType.CatmullRom,
                    PathMode.Full3D)
                    .OnWaypointChange((int waypointIndex) =>
                    {
                        // At each waypoint the player turns toward the next corner over one
                        // second, constrained by AxisConstraint.Y; the last waypoint has no next
                        // corner, so it is skipped.
                        if (waypointIndex < path.corners.Length - 1)
                        {
                            player.transform.DOLookAt(path.corners[waypointIndex + 1], 1.0f, AxisConstraint.Y);
                        }
                    })
                    .OnComplete(() =>
                    {
                        // Completion runs the same teardown as an explicit stop.
                        StopPlayerNavMesh();
                    });
            }
        }

        /// <summary>
        /// PlayerのNavMesh終了
        /// </summary>
        public void StopPlayerNavMesh()
        {
            // Reverses StartPlayerNavMesh: Speed goes to 0, the teleporter name is cleared, the
            // debug line is hidden, physics is restored and input returns to PLAYER_MOVE.
            Debug.Log("StopPlayerNavMesh");

            //Walkモーションを終了
            PlayerWalkAnimation(0);

            //テレポーター名を消去.
            player.GetComponent<PlayerController>().SetTargetTeleporterName("");

            //デバックモードなら表示を消去.
            if (navMeshDebugDisplayFlag)
            {
                navMeshDebug.GetComponent<LineRenderer>().positionCount = 0;
                navMeshDebug.SetActive(false);
            }

            var rigidbody = player.GetComponent<Rigidbody>();
            rigidbody.isKinematic = false;
            rigidbody.useGravity = true;

            SWInputManager.SetInputMode(InputMode.PLAYER_MOVE);
        }

        /// <summary>
        /// プレイヤーVRM読み込み
        /// </summary>
        /// <param name="path"></param>
        public void LoadVRM(string path, Transform t)
        {
            // Reads the whole file synchronously before the import starts asynchronously; status
            // stays LOADING until OnVRMLoaded sets EXISTS.
            AvatarManager.SetPlayerAvatarStatus(SWAvatarStatus.LOADING);

            // VRMファイル読み込み
            var bytes = File.ReadAllBytes(path);

            // GLTF Parse
            var context = new VRM.VRMImporterContext();
            // Parsing must come before ReadMeta and LoadAsync, which both work on the parsed data
            // in the context.
            context.ParseGlb(bytes);

            // Thumbnailが必要な場合は meta だけ取得可能
            context.ReadMeta(false);

            // ここから VRM のモデルを実体化する

            //非同期にロードする
            context.LoadAsync(() => OnVRMLoaded(context, t), null);
        }

        /// <summary>
        /// VRMロード完了イベント
        /// </summary>
        /// <param name="context"></param>
        private void OnVRMLoaded(VRM.VRMImporterContext context, Transform t)
        {
            //VRMを表示.
            context.Root.transform.SetParent(t, false);
            context.ShowMeshes();

            AvatarManager.SetPlayerAvatarStatus(SWAvatarStatus.EXISTS);
        }

        /// <summary>
        /// Coroutine path that downloads a zipped avatar from url, saves it under
        /// persistentDataPath, unzips it and loads the bundle through LoadAssetBundleData. For a
        /// url ending in abc.zip, the cache key and asset name are abc and the zip is saved as
        /// abc.zip.
        /// </summary>
        IEnumerator LoadAvatar(int uid, string url, Transform t, bool playerFlag)
        {
            Debug.Log("LoadAvatar: " + url);
            AvatarManager.SetPlayerAvatarStatus(SWAvatarStatus.LOADING);

            // DL
            string filename = Path.GetFileNameWithoutExtension(url);

            GameObject prefab = AvatarManager.GetAvatarPrefab(filename);

            if (prefab != null)
            {
                DispAvatar(uid, prefab, t);
            }
            else
            {

                UnityWebRequest request = UnityWebRequest.Get(url);

                yield return request.SendWebRequest();

                // On an HTTP or network error only the message is printed, and the status stays
                // LOADING.
                if (request.isHttpError || request.isNetworkError)
                {
                    print(request.error);
                }
                else
                {
                    // DL完了

                    // 同名zipファイルがあったら削除
                    if (File.Exists(Application.persistentDataPath + "/" + filename))
                    {
                        // The check uses the name without extension, so it removes an earlier
                        // extracted abc, not abc.zip, which WriteAllBytes overwrites in any case.
                        File.Delete(Application.persistentDataPath + "/" + filename);
                    }
                    string path = Application.persistentDataPath + "/" + Path.GetFileName(url);

                    //　DLしたデータを保存
                    File.WriteAllBytes(path, request.downloadHandler.data);

                    Debug.Log(">>>>>>> " + Application.persistentDataPath);
                    Debug.Log(">>>>>>> " + path);

                    // zip解凍
                    UnzipFile(path, uid, t);
                }
            }
        }

        // Zip解凍
        private void UnzipFile(string path, int uid, Transform t)
        {
            Debug.Log("Avatar - UnzipFile");

            try
            {
                // Files are extracted into the zip's own folder.
                string outputPath = Path.GetDirectoryName(path);
                string filename = Path.GetFileName(path);
                string filenameWithoutExt = Path.GetFileNameWithoutExtension(path);

                // 同名ファイルがあれば削除
                if(File.Exists(Application.persistentDataPath + "/" + filenameWithoutExt))
                {
                    // ExtractToDirectory throws IOException rather than overwrite an existing
                    // file, so files named abc, abc.manifest and abc.meta are removed first. They
                    // are looked up in persistentDataPath, which is the zip's folder when this is
                    // called from LoadAvatar.
                    File.Delete(Application.persistentDataPath + "/" + filenameWithoutExt);
                }
                if(File.Exists(Application.persistentDataPath + "/" + filenameWithoutExt + ".manifest"))
                {
                    File.Delete(Application.persistentDataPath + "/" + filenameWithoutExt + ".manifest");
                }
                if(File.Exists(Application.persistentDataPath + "/" + filenameWithoutExt + ".meta"))
                {
                    File.Delete(Application.persistentDataPath + "/" + filenameWithoutExt + ".meta");
                }

                ZipFile.ExtractToDirectory(outputPath +"/"+ filename, outputPath);

                // The bundle file is expected at the zip's path without its extension.
                StartCoroutine(LoadAssetBundleData(outputPath + "/" + filenameWithoutExt, uid, t));
            }
            catch (IOException ioException)
            {
                // Only IOException is caught and logged, and then nothing loads; other exceptions
                // propagate.
                Debug.Log(ioException);
            }
        }

        IEnumerator LoadAssetBundleData(string path, int uid, Transform t)
        {
            Debug.Log("Avatar - LoadAssetBundleData");
            Debug.Log(path);

            // DL
            UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle("file://" + path);

            UnityWebRequestAsyncOperation operation = request.SendWebRequest();

            while (!operation.isDone)
            {
                // Progress is scaled so that 0.9 already fills the bar: 0.45 shows 0.5, and
                // anything from 0.9 up clamps to 1.
                UIManager.Instance.SetProgressBarValue(Mathf.Clamp01(operation.progress / 0.9f));
                yield return null;
            }

            yield return new WaitForEndOfFrame();

            if (request.isHttpError || request.isNetworkError)
            {
                print(request.error);
            }
            else
            {
                // Stored in the field, replacing any earlier bundle reference.
                assetBundle = DownloadHandlerAssetBundle.GetContent(request);

                string assetName = Path.GetFileNameWithoutExtension(path);
                GameObject prefab = assetBundle.LoadAsset<GameObject>(assetName);

                // キャッシュに保存
                AvatarManager.AddAvatarPrefabList(assetName, prefab);

                // As in LoadAvatarAsync, the bundle is released while the cached prefab stays
                // usable.
                assetBundle.Unload(false);

                DispAvatar(uid, prefab, t);
            }
        }

        /// <summary>
        /// Instantiates prefab under t as the child Model, puts its Body child on layer 10, turns
        /// off root motion and registers the Animator, so later animation calls for uid reach it.
        /// </summary>
        private void DispAvatar(int uid, GameObject prefab, Transform t)
        {
            GameObject model = Instantiate(prefab);
            // SetModelRotation0 and SetModelRotation180 find the model by this name.
            model.name = "Model";
            // Passing false keeps the prefab's local pose relative to t instead of its world pose.
            model.transform.SetParent(t, false);
            // The prefab must have a direct child named Body; otherwise Find returns null and this
            // line throws.
            model.transform.Find("Body").gameObject.layer = 10;

            Animator animator = model.GetComponent<Animator>();
            // With root motion off, animation clips do not move the model, so movement comes only
            // from the shell, the player container and tweens.
            animator.applyRootMotion = false;
            AvatarManager.SetAvatarAnimator(uid, animator);

            if (uid == UserManager.GetMyUID())
            {


                // A replaced own model keeps the facing chosen with MyAvatarLookAtCamera.
                if(isMyAvatarLookAtCamera == true)
                {
                    SetModelRotation180();
                }
                else 
                {
                    SetModelRotation0();
                }

                AvatarManager.SetPlayerAvatarStatus(SWAvatarStatus.EXISTS);
            }
            OnChangeAvatarChromaKeyValueEventHandler.Invoke(uid);
        }

        /// <summary>
        /// 走るアニメ・動かないアニメ
        /// </summary>
        /// <param name="value"></param>
        public void PlayerWalkAnimation(float value)
        {
            // Drives the own avatar's Speed and sends Stand or Walk only when the tracked
            // animation changes, so repeated calls with similar values send a single message.
            int uid = UserManager.GetMyUID();
            Animator animator = AvatarManager.GetAvatarAnimator(uid);
            if (animator != null)
            {
                // Speed is set on the local Animator before the jump check, so it changes even
                // while a jump holds the sent animation.
                animator.SetFloat("Speed", value);

                int worldId = WorldManager.GetCurrentWorldId();
                String currentAnimation = AvatarManager.GetCurrentAvatarAnimation(uid);

                // A jump keeps its animation until PlayerJumpAnimation sends "Stand" on landing.
                if (currentAnimation == "Jump")
                {
                    return;
                }

                //値が0に近かったら動かないアニメ
                if (value < 0.1f)
                {
                    // Values below 0.1 count as standing: 0.05 gives Stand, while 0.1 and 1 give
                    // Walk.
                    if (currentAnimation != "Stand")
                    {
                        AvatarManager.SetCurrentAvatarAnimation(uid, "Stand");
                        CommunicationManager.Instance.SendAnime(worldId, "Stand");
                    }
                }
                else
                {
                    //走っているアニメーション
                    if (currentAnimation != "Walk")
                    {
                        AvatarManager.SetCurrentAvatarAnimation(uid, "Walk");
                        CommunicationManager.Instance.SendAnime(worldId, "Walk");
                    }
                }
            }
        }

        /// <summary>
        /// ジャンプ開始・ジャンプ終わりアニメ
        /// </summary>
        /// <param name="flag"></param>
        public void PlayerJumpAnimation(bool flag)
        {
            // Sets the local Jump bool and sends Jump or Stand only when the tracked animation
            // changes.
            int uid = UserManager.GetMyUID();
            Animator animator = AvatarManager.GetAvatarAnimator(uid);

            if (animator != null)
            {
                animator.SetBool("Jump", flag);

                int worldId = WorldManager.GetCurrentWorldId();
                String currentAnimation = AvatarManager.GetCurrentAvatarAnimation(uid);

                // A jump start (true) sends "Jump" and the landing (false) sends "Stand".
                // PlayAnimation maps those names onto the Animator parameters.
                if (flag)
                {
                    if (currentAnimation != "Jump")
                    {
                        AvatarManager.SetCurrentAvatarAnimation(uid, "Jump");
                        CommunicationManager.Instance.SendAnime(worldId, "Jump");
                    }
                }
                else
                {
                    if (currentAnimation != "Stand")
                    {
                        AvatarManager.SetCurrentAvatarAnimation(uid, "Stand");
                        CommunicationManager.Instance.SendAnime(worldId, "Stand");
                    }
                }
            }
        }

        /// <summary>
        /// プレイヤーの座標を取得
        /// </summary>
        /// <returns></returns>
        public Vector3 GetPlayerPosition()
        {
            // Returns the local position, relative to the player's parent, while GetPlayerRotation
            // returns the world rotation.
            return player.transform.localPosition;
        }

        /// <summary>
        /// プレイヤーの回転を取得
        /// </summary>
        /// <returns></returns>
        public Quaternion GetPlayerRotation()
        {
            return player.transform.rotation;
        }

        /// <summary>
        /// 指定ユーザーのアニメーション変更
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="name"></param>
        public void PlayAnimation(int uid, string name)
        {
            // Applies an animation name received for uid to its Animator; names other than the
            // four cases, and uids without an Animator, are ignored.
            Animator animator = AvatarManager.GetAvatarAnimator(uid);

            if (animator != null)
            {
                switch (name)
                {
                    case "Jump":
                        // Jump sets Speed to 0 alongside the Jump bool, while Run, Stand and Walk
                        // clear Jump and set Speed to 100, 0 and 1.
                        animator.SetFloat("Speed", 0);
                        animator.SetBool("Jump", true);
                        break;
                    case "Run":
                        animator.SetBool("Jump", false);
                        animator.SetFloat("Speed", 100.0f);
                        break;
                    case "Stand":
                        animator.SetBool("Jump", false);
                        animator.SetFloat("Speed", 0);
                        break;
                    case "Walk":
                        animator.SetBool("Jump", false);
                        animator.SetFloat("Speed", 1);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Registers every received avatar model and creates one selection button per entry under
        /// the list view. The entry with is_sel == 1 becomes the selected avatar; if several are
        /// marked, the last one wins, and if none is, the selection stays as it was.
        /// </summary>
        public void OnRecieveAvatarList(List<AvatarModelInfo> list)
        {
            Debug.Log("OnRecieveAvatarList");
            Debug.Log("アバターは" + list.Count + "件あります");

            this.RemoveSelectAvatarList();

            if (list.Count > 0)
            {
                foreach (AvatarModelInfo info in list)
                {
                    string aid = info.aid;

                    AvatarManager.AddAvatarModelList(aid, info);

                    // 表示用アバターリストに追加
                    GameObject obj = GameObject.Instantiate(this.selectAvatarCanvasPrefab, selectAvatarListView.transform, false);
                    Button btn = obj.transform.Find("Button").GetComponent<Button>();
                    // aid is declared inside the loop, so each button's lambda captures its own
                    // id.
                    btn.onClick.AddListener(() => this.ChangePlayerAvatar(aid));

                    SelectAvatarInfo selectAvatarInfo = new SelectAvatarInfo();
                    selectAvatarInfo.obj = obj;
                    selectAvatarInfo.button = btn;

                    if(info.is_sel == 1)
                    {
                        AvatarManager.SetSelectMyAvatarId(aid);
                    }
                }
            }
        }

        /// <summary>
        /// アバターリスト表示削除
        /// </summary>
        public void RemoveSelectAvatarList()
        {
        }

        /// <summary>
        /// マイアバター変更処理
        /// </summary>
        /// <param name="aid"></param>
        public void ChangePlayerAvatar(string aid)
        {
            // Order matters: the despawn hides the player and shows the main camera,
            // ShowPlayerCamera reverses that, the new id is stored and sent, and the spawn with
            // changeAvatar true keeps the current player position.
            Debug.Log("ChangePlayerAvatar");

            // プレイヤーアバター消去
            this.DeSpawnPlayerAvatar();

            // カメラとアバター表示
            this.ShowPlayerCamera();

            AvatarManager.SetSelectMyAvatarId(aid);

            // Socket送信
            int worldId = WorldManager.GetCurrentWorldId();
            CommunicationManager.Instance.SendChangeAvatar(worldId, aid);

            this.SpawnPlayerAvatar(aid, true);
            // DeSpawnPlayerAvatar turned gravity off.
            player.GetComponent<Rigidbody>().useGravity = true;
        }

        /// <summary>
        /// アバター変更処理
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="aid"></param>
        public void ChangeOtherAvatar(int uid, string aid)
        {
            Debug.Log("ChangeOtherAvatar");

            // The replacement is spawned at the current spawn point, not where the old avatar
            // stood.
            var user = WorldManager.GetWorldUserInfo(uid);

            Debug.Log("アバター変更！" + uid + " - " + aid);

            // アバターDeSpawn
            this.DeSpawnAvatar(user);

            // アバターSpawn
            this.SpawnAvatar(user, aid);
        }

        public void SetPlayerParent(Transform t)
        {
            // SetParent keeps the world pose, so both containers stay where they are while moving
            // under t.
            player.transform.SetParent(t);
            otherPlayer.transform.SetParent(t);
        }

        public void ChangeTeleportPosition(Vector3 pos)
        {
            // The position is local, relative to the player's parent, which SetPlayerParent may
            // have changed.
            player.transform.localPosition = pos;
        }

        public void ChangeTeleportRotation(Quaternion rot)
        {
            player.transform.localRotation = rot;
        }

        public void MyAvatarGotoSpawnPoint()
        {
            // Same reset that SpawnPlayerAvatar applies on a first spawn.
            player.GetComponent<PlayerController>().ResetPlayerTransform();
        }

        // Avatar位置調整.
        public void MyAvatarLookAtCamera()
        {
            // Flips the own model between 0 and 180 degrees about Y and records the choice for
            // models loaded later.
            if(isMyAvatarLookAtCamera == true)
            {
                SetModelRotation0();
                isMyAvatarLookAtCamera = false;
            }
            else 
            {
                SetModelRotation180();
                isMyAvatarLookAtCamera = true;
            }
        }

        private void SetModelRotation0()
        {
            // Needs the own avatar shell with a loaded child named Model; all three angles are
            // overwritten, so any tilt on the model is cleared.
            var model = AvatarManager.GetMyAvatar().avatarObject.transform.Find("Model").transform;

			var vec = model.localEulerAngles;
			vec.x = 0;
			vec.y = 0;
			vec.z = 0;
			model.localEulerAngles = vec;
        }

        private void SetModelRotation180()
        {
            // Same as SetModelRotation0, except y is 180, which turns the model to face the
            // shell's back.
            var model = AvatarManager.GetMyAvatar().avatarObject.transform.Find("Model").transform;

			var vec = model.localEulerAngles;
			vec.x = 0;
			vec.y = 180;
			vec.z = 0;
			model.localEulerAngles = vec;
        }

        /// <summary>
        /// Passes the own avatar shell's transform and the main camera's transform to Vivox only
        /// when voice chat is on and both exist; otherwise it does nothing.
        /// </summary>
        public void UpdateVoicePosition()
        {
            if (ModuleManager.Instance.voiceChat)
            {
                if (AvatarManager.GetMyAvatar() != null)
                {
                    GameObject avatarObj = AvatarManager.GetMyAvatar().avatarObject;
                    if (avatarObj != null)
                    {
                        if (Camera.main != null)
                        {
                            VivoxManager.Instance.Update3DPosition(avatarObj.transform, Camera.main.transform);
                        }
                    }
                }
            }
        }

        public void StartAvatarChromakey(int uid)
        {
            // Unknown uids are ignored, here and in the other two chroma key methods.
            SWAvatar avatarScript = AvatarManager.GetAvatar(uid);
            if (avatarScript != null)
            {
                avatarScript.StartAvatarChromaKey();
            }
        }

        public void StopAvatarChromakey(int uid)
        {
            SWAvatar avatarScript = AvatarManager.GetAvatar(uid);
            if (avatarScript != null)
            {
                avatarScript.StopAvatarChromaKey();
            }
        }

        public void SetAvatarChromaKeyValue(int uid, ChromaKey chromaKey)
        {
            SWAvatar avatarScript = AvatarManager.GetAvatar(uid);
            if (avatarScript != null)
            {
                avatarScript.SetAvatarChromaKeyValue();
            }
        }
    }
}
