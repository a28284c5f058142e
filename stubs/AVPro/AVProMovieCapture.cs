// Stand-in for AVPro Movie Capture (RenderHeads): captures "frames" (the blank stand-in screen as JPEG) into a real
// Motion-JPEG file that grows each frame while capturing.
using System;
using System.Globalization;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public class CaptureBase : MonoBehaviour
    {
        /// Output folder, relative to Application.persistentDataPath unless rooted.
        public string _outputFolderPath = "Captures";

        public string FilenamePrefix { get; set; } = "MovieCapture";
        public bool AllowManualFileExtension { get; set; }
        public string LastFilePath { get; private set; }

        FileStream file;

        public bool StartCapture()
        {
            if (file != null)
            {
                return false;
            }
            var folder = Path.Combine(Application.persistentDataPath, _outputFolderPath);
            Directory.CreateDirectory(folder);
            int width = Math.Max(16, Screen.width / 4), height = Math.Max(16, Screen.height / 4);
            LastFilePath = Path.Combine(folder, FilenamePrefix + "-" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss", CultureInfo.InvariantCulture)
                + "-" + width + "x" + height + ".mjpeg");
            var frame = new Texture2D(width, height).EncodeToJPG();
            var stream = file = new FileStream(LastFilePath, FileMode.Create, FileAccess.Write, FileShare.Read);
            PlayerLoopHelper.AddAction(() =>
            {
                if (file != stream || !this)
                {
                    stream.Dispose();
                    return false;
                }
                stream.Write(frame);
                stream.Flush();
                return true;
            });
            return true;
        }

        /// <summary>
        /// Both flags are ignored and the file is simply closed, whereas AVPro Movie Capture uses
        /// them to choose whether queued frames and file writes are finished first.
        /// </summary>
        public void StopCapture(bool skipPendingFrames = false, bool ignorePendingFileWrites = false)
        {
            file?.Dispose();
            file = null;
        }
    }
}
