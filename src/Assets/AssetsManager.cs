using System;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Linq;
using UnityEngine.Networking;
using System.IO;
using UniRx;

//アセットバンドルの管理

namespace TorraRex.Assets
{
    public class AssetsManager
    {
        /// <summary>
        /// Written by the progress subscription in GetAssetBundleWithProgress with values from 0 to
        /// 1; nothing in this class resets it between loads.
        /// </summary>
        public static float assetsRequestprogress = 0.0f;

        /// <summary>
        /// Set false while GetAssetBundle or GetDefaultAvatar run, and set true again before each
        /// of their returns and in their catch blocks; GetAssetBundleWithProgress leaves it
        /// untouched.
        /// </summary>
        public static bool flg = true;

        public AssetsManager()
        {
            // The folder name is the host with the scheme and every dot removed, the same
            // derivation used in GetDefaultAvatar and DeleteOldAssetbundle, so all three point at
            // one folder.
            string appname = "https://worldhub.example".Replace("https://", "");
            appname = appname.Replace(".", "");
            // Only the default avatar bundle file is tested; if it exists nothing is copied, so
            // other missing files are not restored.
            if (File.Exists(Application.persistentDataPath +"/"+ appname + "/zip/avatar_1_d1_win_casualman1/casualman1") == false) {
                DirectoryCopy(Application.streamingAssetsPath + "/zip/", Application.persistentDataPath + "/"+ appname +"/zip/");
            }
        }

        //AssetBundleのダウンロード処理
        public async UniTask<AssetBundle> GetAssetBundle(List<string> paths)
        {
            flg = false;
            Debug.Log("path: " + paths[0]);

            //ロードしている最中に次ロードしない
            string id = Guid.NewGuid().ToString();
            orderList.Add(id);
            // Each call queues its own id and polls every frame until that id reaches the head;
            // each return path below removes index 0, which is this call's id, so the next waiter
            // can proceed.
            await UniTask.WaitUntil(() => orderList[0] == id);

            // Bundle files carry no extension, so this keeps them and drops companions such as
            // .manifest; for example casualman1 plus casualman1.manifest leaves one entry, while
            // zero or two entries skip loading and return null.
            var assetspath = paths.Where(x => string.IsNullOrEmpty(System.IO.Path.GetExtension(x))).ToList();
            Debug.Log("assetspath.Count" + assetspath.Count);
            if (assetspath.Count == 1)
            {
                Debug.Log("assetspath.Count == 1");
                Debug.Log("assetspath[0]: " + assetspath[0]);

                try
                {
                    var request = UnityWebRequestAssetBundle.GetAssetBundle("file://" + assetspath[0]);
                    await request.SendWebRequest();

                    AssetBundle assets = DownloadHandlerAssetBundle.GetContent(request);

                    flg = true;
                    orderList.RemoveAt(0);
                    return assets;
                }
                catch (System.Exception)
                {
                    // Any load error is logged and turned into a null result instead of being
                    // thrown.
                    Debug.Log("アセットバンドル読み込みエラー");

                    flg = true;
                    orderList.RemoveAt(0);
                    return null;
                }
            }
            flg = true;
            orderList.RemoveAt(0);
            return null;
        }

        /// <summary>
        /// Hold the current progress-tracked request and its operation so the subscription and wait
        /// below can read them; each call replaces the previous values.
        /// </summary>
        public static UnityWebRequest unityWebRequest;
        public static AsyncOperation asyncOperation;

        /// <summary>
        /// Shared first-in-first-out list of caller ids; index 0 is the one call allowed to load.
        /// </summary>
        public static List<string> orderList = new List<string>();

        public static async UniTask<AssetBundle> GetAssetBundleWithProgress(List<string> paths)
        {
            Debug.Log("path: " + paths[0]);

            //ロードしている最中に次ロードしない
            string id = Guid.NewGuid().ToString();
            orderList.Add(id);
            await UniTask.WaitUntil(()=> orderList[0] == id);

            var assetspath = paths.Where(x => string.IsNullOrEmpty(System.IO.Path.GetExtension(x))).ToList();
            Debug.Log("assetspath.Count" + assetspath.Count);
            if(assetspath.Count == 1)
            {
                Debug.Log("assetspath.Count == 1");

                try
                {
                    unityWebRequest = null;
                    unityWebRequest = UnityWebRequestAssetBundle.GetAssetBundle("file://" + assetspath[0]);
                    asyncOperation = unityWebRequest.SendWebRequest();

                    // Every change of progress is copied into assetsRequestprogress, and the
                    // subscription ends on the first Update frame in which the operation reports
                    // done.
                    asyncOperation
                        .ObserveEveryValueChanged(x => x.progress).TakeUntil(Observable.EveryUpdate().Where(_ => asyncOperation.isDone))
                        .Subscribe(x => assetsRequestprogress = x);

                    // Polled each frame, so the bundle is read from the request only after it
                    // completes.
                    await UniTask.WaitUntil(() => asyncOperation.isDone);

                    AssetBundle assets = DownloadHandlerAssetBundle.GetContent(unityWebRequest);

                    orderList.RemoveAt(0);
                    return assets;
                }
                catch (System.Exception)
                {
                    // An exception here must also remove the head id, or later loads would wait
                    // forever.
                    orderList.RemoveAt(0);
                    // Unlike GetAssetBundle, errors reach the caller, after the queue has been
                    // released.
                    throw;
                }
            }
            orderList.RemoveAt(0);
            return null;
        }

        //デフォルトアバターアセットバンドルのダウンロード
        public static async UniTask<AssetBundle> GetDefaultAvatar()
        {
            Debug.Log("GetDefaultAvatar()");
            flg = false;

            string id = Guid.NewGuid().ToString();
            orderList.Add(id);
            await UniTask.WaitUntil(() => orderList[0] == id);

            // The constructor copies the defaults into the app-name folder.
            string appname = "https://worldhub.example".Replace("https://", "");
            appname = appname.Replace(".", "");
            // Always reads this one fixed bundle path, the same file whose presence the
            // constructor checks.
            string path = Application.persistentDataPath + "/" + appname + "/zip/avatar_1_d1_win_casualman1/casualman1";
            Debug.Log("path: " + path);
            try
            {
                var unityWebRequest = UnityWebRequestAssetBundle.GetAssetBundle("file://" + path);
                await unityWebRequest.SendWebRequest();

                var assets = DownloadHandlerAssetBundle.GetContent(unityWebRequest);

                Debug.Log("assetbundle: " + assets);
                orderList.RemoveAt(0);
                flg = true;
                return assets;
            }
            catch (System.Exception)
            {
                orderList.RemoveAt(0);
                flg = true;
                // Rethrows after releasing the queue and restoring the busy flag.
                throw;
            }
        }

        //AssetsのStreamingAssetsフォルダからPersistentDataPathフォルダへコピーする
        public void DirectoryCopy(string sourcePath, string destinationPath)
        {
            // Copies every file and subfolder of sourcePath into destinationPath.
            DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePath);
            DirectoryInfo destinationDirectory = new DirectoryInfo(destinationPath);

            //コピー先のディレクトリがなければ作成する
            if (destinationDirectory.Exists == false)
            {
                destinationDirectory.Create();
                // Attributes are copied only onto folders created here; an existing destination
                // keeps its own.
                destinationDirectory.Attributes = sourceDirectory.Attributes;
            }

            //ファイルのコピー
            foreach (FileInfo fileInfo in sourceDirectory.GetFiles())
            {
                // Existing files are overwritten.
                fileInfo.CopyTo(Path.Combine(destinationDirectory.FullName, fileInfo.Name), true);
            }

            //ディレクトリのコピー（再帰を使う）
            foreach (DirectoryInfo directoryInfo in sourceDirectory.GetDirectories())
            {
                // Depth-first: each subfolder gets the same treatment under a destination folder
                // of the same name.
                DirectoryCopy(directoryInfo.FullName, Path.Combine(destinationDirectory.FullName, directoryInfo.Name));
            }
        }

        //古いAvatarAssetbundleの削除
        public static void DeleteOldAssetbundle(string url)
        {
            //appname
            string appname = "https://worldhub.example".Replace("https://", "");
            appname = appname.Replace(".", "");

            string path = Application.persistentDataPath + "/"+ appname +"/zip";

            Debug.Log("URL: " + url);

            string directoryname = url.Replace("www.", "");
            directoryname = directoryname.Replace("https://worldhub.example/", "");
            directoryname = directoryname.Replace(".zip", "");
            directoryname = directoryname.Replace("/", "_");

            string filename = System.IO.Path.GetFileName(url).Replace(".zip", "");

            Debug.Log(path +  "/" + directoryname + "/" + filename);

            // Only the bundle file is deleted; its folder and any other files in it stay.
            File.Delete(path + "/" + directoryname + "/" + filename);
        }

    }
}
