/*
 * Downloads a zip archive from a URL, extracts it under the app's persistent data folder and
 * returns the paths of the extracted top-level files. An earlier extraction is reused when its
 * folder was created after a given time and holds the expected file. Calls run one at a time
 * through a static queue of ids: each call waits until its id is first, and the front id is
 * removed when the work ends. On first use, the bundled zip folder from streaming assets is copied
 * into place. Download progress is published through static fields.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System.IO.Compression;
using System;
using System.Threading.Tasks;

using Cysharp.Threading.Tasks;
using UniRx;


namespace TorraRex.Zip
{
    public class ZipManager
    {

        /// <summary>
        /// Holds the last reported download progress, from 0 to 1. It starts at 1 and keeps the
        /// final value between downloads.
        /// </summary>
        public static float webRequestprogress = 1f;
        /// <summary>
        /// The queue is static, so requests from different ZipManager objects also wait for each
        /// other.
        /// </summary>
        static List<string> orderList = new List<string>();

        /// <summary>
        /// 順番実行 ver.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async Task<List<string>> GetUnZipFilePath(string url)
        {

            var id = Guid.NewGuid().ToString();
            orderList.Add(id);
            await UniTask.WaitUntil(() => orderList[0] == id);

            // The storage folder name is the server prefix without its scheme and dots, so a host
            // a.b.c would give abc.
            var folderId = "https://files.example".Replace("https://", "");
            folderId = folderId.Replace(".", "");

            string path = Application.persistentDataPath
                 + "/" + folderId + "/zip";

            Debug.Log("URL: " + url + "  ServerSettings.WebServerURL: " + "https://files.example");

            //ローカル保存ファイル名変数
            string zipname = url.Replace("www.", "");
            // For a URL ending in /a/b.zip under the server prefix, these replacements give a_b,
            // the name of the extracted folder.
            zipname = zipname.Replace("https://files.example/", "");
            zipname = zipname.Replace(".zip", "");
            zipname = zipname.Replace("/", "_");

            //ローカルファイルの更新日時をとる
            DateTime localDateTime = Directory.GetCreationTime(path + "/" + zipname);

            try
            {
                // The folder's creation time is passed on as the time a cached copy must be newer
                // than.
                return await GetUnZipFilePathAsync(url, localDateTime);
            }
            catch (Exception)
            {
                // A failed copy, write or unpacking leaves the id queued; later requests would wait forever.
                orderList.Remove(id);
                throw;
            }

        }


        public async Task<List<string>> GetUnZipFilePath(string url, DateTime dateTime)
        {

            var id = Guid.NewGuid().ToString();
            orderList.Add(id);
            await UniTask.WaitUntil(() => orderList[0] == id);
            try
            {
                return await GetUnZipFilePathAsync(url, dateTime);
            }
            catch (Exception)
            {
                // A failed copy, write or unpacking leaves the id queued; later requests would wait forever.
                orderList.Remove(id);
                throw;
            }

        }



        /// <summary>
        /// The live request and its operation are static; the queue keeps one download in flight,
        /// so they describe the current download.
        /// </summary>
        public static UnityWebRequest unityWebRequest;
        public static AsyncOperation asyncOperation;

        //更新通知
        public static void WebRequestprogressChange()
        {


            // Each change in downloadProgress is copied to webRequestprogress, and the
            // subscription ends on the first update after the request reports done.
            unityWebRequest
                .ObserveEveryValueChanged(x => x.downloadProgress)
                 .TakeUntil(Observable.EveryUpdate().Where(_ => unityWebRequest.isDone))
                 .Subscribe(x =>
                 {

                     webRequestprogress = x;

                 });


        }



        private async static UniTask FileWrite(string path, byte[] data)
        {

            File.WriteAllBytes(path, data);
            Debug.Log("File.WriteAllBytes(path, data);");

        }


        private async static UniTask ZipFileExtractToDirectory(string path, string directory)
        {

            //directory指定
            if (!Directory.Exists(directory))
            {

                Directory.CreateDirectory(directory);

            }
            else
            {
                // An existing folder is deleted rather than merged, because
                // ZipFile.ExtractToDirectory throws when a target file already exists and old
                // files would otherwise remain. Extraction recreates the folder.
                Directory.Delete(directory, true);
            }

            //バックグラウンドをメインスレッドで実行
            await UniTask.Run(() => ZipFile.ExtractToDirectory(path, directory), true);
            Debug.Log("ZipFile.ExtractToDirectory(path, directory);");

        }




        /// <summary>
        /// Zipファイル解凍フォルダパスの取得
        /// </summary>
        /// <param name="url"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        private static async Task<List<string>> GetUnZipFilePathAsync(string url, DateTime dateTime)
        {

            List<string> filepathlist = new List<string>();
            var folderId = "https://files.example".Replace("https://", "");
            folderId = folderId.Replace(".", "");


            string path = Application.persistentDataPath
                 + "/" + folderId + "/zip";
            Debug.Log("URL: " + url + "  ServerSettings.WebServerURL: " + "https://files.example");
            //ローカル保存ファイル名変数
            string zipname = url.Replace("www.", "");
            Debug.Log("url: " + zipname);
            zipname = zipname.Replace("https://files.example/", "");
            zipname = zipname.Replace("/", "_");

            // Here zipname keeps .zip and names the downloaded archive, while foldername drops it:
            // a/b.zip gives a_b.zip and a_b.
            string foldername = zipname.Replace(".zip", "");
            Debug.Log("zipname: " + zipname);

            //ローカルファイルの更新日時をとる
            DateTime localDateTime = Directory.GetCreationTime(path + "/" + foldername);

            //persistentDataPathにフォルダがない場合ストリーミングアセットからコピーする
            if (!Directory.Exists(path))
            {

                Directory.CreateDirectory(path);
                DirectoryCopy(Application.streamingAssetsPath + "/" + "zip" + "/",
                    Application.persistentDataPath + "/" + folderId + "/" + "zip" + "/");

            }




            //持ってるファイルの中と、サーバーのファイルを探す

            var fileName = Path.GetFileName(url);

            // fileName is the URL's last segment without .zip, b for a/b.zip. The cache also
            // requires a file of that name inside the folder.
            fileName = fileName.Replace(".zip", "");

            Debug.Log("ファイルname: " + fileName);


            Debug.Log("ファイル判別: " + File.Exists(path + "/" + foldername + "/" + fileName));

            Debug.Log("ファイルパス: " + path + "/" + foldername + "/" + fileName);


            // The cache is used only if the folder exists, was created after dateTime, contains at
            // least one file at any depth, and holds the file named by fileName; otherwise the
            // archive is downloaded again.
            if ((Directory.Exists(path + "/" + foldername)
                     && localDateTime > dateTime//サーバーのファイルと同じ場合
                     && Directory.GetFiles(path + "/" + foldername,
                                            "*", SearchOption.AllDirectories).Length != 0//空のフォルダでない場合
                                            && File.Exists(path + "/" + foldername + "/" + fileName)))
            {

                Debug.Log("zipdataCache/" +
               "ローカル更新日時:" + localDateTime + "/サーバー更新日時:" + dateTime);

                //ストリーミングアセットのファイルを使う

                foreach (var filePath in Directory.EnumerateFiles(path + "/" + foldername))
                {
                    // Only files directly in the folder are listed; files in subfolders are not
                    // returned.
                    filepathlist.Add(filePath);

                }


            }
            else
            {

                Debug.Log("zipdataDownload/" +
                    "ローカル更新日時:" + localDateTime + "/サーバー更新日時:" + dateTime);

                //ダウンロード
                unityWebRequest = null;
                unityWebRequest = UnityWebRequest.Get(url);
                WebRequestprogressChange();

                asyncOperation = await unityWebRequest.SendWebRequest()
                  .AsObservable();

                if (unityWebRequest.isNetworkError || unityWebRequest.isHttpError)
                {

                    // The front id is released before throwing, so the next queued request can
                    // proceed.
                    orderList.RemoveAt(0);
                    throw new Exception(unityWebRequest.error);
                }
                var outzipname = path + "/" + zipname;
                if (File.Exists(outzipname))
                {
                    File.Delete(outzipname);

                }

                //file write
                await FileWrite(
                    outzipname, unityWebRequest.downloadHandler.data);

                //directory指定
                await ZipFileExtractToDirectory(
                     outzipname, path + "/" + foldername);


                foreach (var filePath in Directory.EnumerateFiles(path + "/" + foldername))
                {



                    Debug.Log("ファイルパス：　" + filePath);
                    //解凍ファイルパスを格納
                    filepathlist.Add(filePath);

                }

                // The archive is deleted after extraction, leaving only the folder whose creation
                // time the next cache check uses.
                File.Delete(outzipname);

            }

            // Releasing the front id lets the next queued call run; both the cache path and the
            // download path reach this line.
            orderList.RemoveAt(0);
            return filepathlist;

        }




        //ストリーミングアセットをコピーする
        public static void DirectoryCopy(string sourcePath, string destinationPath)
        {
            // Copies the files, then recurses into each subfolder, overwriting files that already
            // exist at the destination.
            DirectoryInfo cDir = new DirectoryInfo(sourcePath);
            DirectoryInfo mDir = new DirectoryInfo(destinationPath);
            if (!mDir.Exists)
            {
                mDir.Create();
                mDir.Attributes = cDir.Attributes;
            }

            foreach (FileInfo fileSys in cDir.GetFiles())
            {
                fileSys.CopyTo(Path.Combine(mDir.FullName, fileSys.Name), true);
            }

            foreach (DirectoryInfo subDir in cDir.GetDirectories())
            {
                DirectoryCopy(subDir.FullName, Path.Combine(mDir.FullName, subDir.Name));
            }
        }




    }
}
