/*
 * Loads an image texture for a URL, preferring a PNG copy kept under the app's persistent data
 * folder when that copy was created after a given server date, and otherwise downloading the image
 * and writing a new PNG copy. GetTexture2D does the work for one image. GetImageInfosRawImage runs
 * it for every ImageInfo of a source at once and stores each result in that entry's rawImage.
 * ImageInfos and ImageInfo are the plain data holders that those calls read and fill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace TorraRex.Img
{
    public class ImageInfos
    {
        public List<ImageInfo> imageInfos = new List<ImageInfo>();
    }
    /// <summary>
    /// One image entry: GetTexture2D fetches url, compares date against the cached file's creation
    /// time, and the result fills rawImage.
    /// </summary>
    public class ImageInfo
    {
        public string name;
        public string url;
        public string id;
        public DateTime date;
        public Texture2D rawImage;

    }
    public class ImageManager : MonoBehaviour
    {

        /// <summary>
        /// Imgのテクスチャを取り出す。ローカルのキャッシュが新しければそれを使う。
        /// </summary>
        /// <param name="url"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static async Cysharp.Threading.Tasks.UniTask<Texture2D> GetTexture2D(string url, System.DateTime dateTime)
        {
            var Replaceurl = "https://media.example".Replace("https://", "");
            Replaceurl = Replaceurl.Replace(".", "");
            string folderPath = Application.persistentDataPath + "/" + Replaceurl + "/image";
            var ReplaceImageName = url.Replace("www.", "");
            ReplaceImageName = ReplaceImageName.Replace("https://media.example/", "");
            ReplaceImageName = ReplaceImageName.Replace("/", "_");
            ReplaceImageName =ReplaceImageName.Replace(".jpg", ".png");
       
         

            System.DateTime creationTime = System.IO.File.GetCreationTime(folderPath +"/"+ ReplaceImageName);
            if(!Directory.Exists(folderPath))
            Directory.CreateDirectory(Application.persistentDataPath+"/"+ Replaceurl + "/image");


            if (File.Exists(folderPath+"/" + ReplaceImageName) && creationTime > dateTime)
            {
                UnityEngine.Debug.Log("Imagecache/ローカル更新日時:" + creationTime + "/サーバー更新日時:" + dateTime);

                var bytes = await ReadPngFile(folderPath + "/"+ ReplaceImageName);
                // PNG files store width then height as big-endian 4-byte integers starting at byte
                // 16, after the 8-byte signature and the IHDR chunk's length and type; bytes 00 00
                // 01 00 give 256.
                var offset = 16;

                var widthInt = 0;
                for (int i = 0; i < 4; i++)
                {
                    widthInt = widthInt * 256 + bytes[offset++];
                }

                var heightInt = 0;
                for (int i = 0; i < 4; i++)
                {
                    heightInt = heightInt * 256 + bytes[offset++];
                }

                var tex = new Texture2D(widthInt, heightInt);
                tex.LoadImage(bytes);
                return tex;
            }
            else
            {
                
                Debug.Log("ImageWeb/ローカル更新日時:" + creationTime + "/サーバー更新日時:" + dateTime);
            }

            // Reached when there is no usable cache; a network or HTTP error is thrown as an
            // Exception carrying the request's error text.
            var webRequest = UnityWebRequestTexture.GetTexture(url);

            await webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                throw new Exception(webRequest.error);
            }
            else
            {
                var downloadTexture = ((DownloadHandlerTexture)webRequest.downloadHandler).texture;
                byte[] pngData = downloadTexture.EncodeToPNG();
                // The downloaded texture is re-encoded as PNG and overwrites any earlier cache
                // file of the same name.
                File.WriteAllBytes(Application.persistentDataPath + "/" + Replaceurl + "/image/" + ReplaceImageName, pngData);

                return downloadTexture;
     
        
            }
         
      


        }

        private static async Cysharp.Threading.Tasks.UniTask<byte[]> ReadPngFile(string path)
        {
            var readBinary = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read));
            byte[] readBytes = readBinary.ReadBytes((int)readBinary.BaseStream.Length);    // pngを取得
            readBinary.Close();

            return readBytes;
        }

        /// <summary>
        /// まとめて取ってくる
        /// </summary>
        public static async Cysharp.Threading.Tasks.UniTask<List<ImageInfo>> GetImageInfosRawImage(IImageinfo data)
        {
            // Starts one GetTexture2D call per entry and awaits them together; each entry is
            // changed in place and returned, so results follow the source order, and a failed
            // download faults the whole call.
            return (await Cysharp.Threading.Tasks.UniTask.WhenAll(Cysharp.Threading.Tasks.EnumerableAsyncExtensions.Select(data.GetImageinfos(), async x =>
            {
                x.rawImage = await GetTexture2D(x.url, x.date);
                return x;

            }).ToList())).ToList();
        }

    }
}
