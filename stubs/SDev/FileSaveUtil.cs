// Stand-in for SWAN DEV's SDev.FileSaveUtil: writes a texture as a real JPEG file under the application's folder.
using System.IO;
using UnityEngine;

namespace SDev
{
    public class FileSaveUtil
    {
        public enum AppPath
        {
            PersistentDataPath,
            StreamingAssetsPath,
        }

        public static FileSaveUtil Instance { get; } = new FileSaveUtil();

        /// Saves to <app folder>/<subFolderName>/<fileName>.jpg and returns that path.
        public string SaveTextureAsJPG(Texture2D texture, AppPath appPath, string subFolderName, string fileName, int quality)
        {
            var folder = Path.Combine(appPath == AppPath.StreamingAssetsPath ? Application.streamingAssetsPath : Application.persistentDataPath,
                subFolderName ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName + ".jpg");
            File.WriteAllBytes(path, texture.EncodeToJPG(quality));
            return path;
        }
    }
}
