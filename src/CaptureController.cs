/*
 * Connects UI buttons to an AVPro Movie Capture component for video recording and to
 * ScreenshotHelper for still images. SaveTexture writes each still as a JPG through
 * SDev.FileSaveUtil. Start fixes the recording file prefix, and each still is named from the local
 * time.
 */
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;

namespace TorraRex
{
    public class CaptureController : MonoBehaviour
    {
        [SerializeField] private CaptureBase captureBase;
        [SerializeField] private GameObject captureWindow;

        [SerializeField] private Camera m_Camera = default;
        [SerializeField] private MeshRenderer m_CubeMeshRenderer = default;

        [Space]
        public SDev.FileSaveUtil.AppPath ApplicationPath;
        public string subFolderName;

        /// <summary>
        /// Overwritten by each SaveTexture call, so it holds the name of the last still saved.
        /// </summary>
        public string fileName;

        private void Start()
        {
            // Recordings then start with the same TORRAREX prefix that the stills use.
            captureBase.FilenamePrefix = "TORRAREX";
            captureBase.AllowManualFileExtension = false;
        }

        /// <summary>
        /// 録画開始ボタン
        /// </summary>
        public void OnClickRecStartButton()
        {
            captureBase.StartCapture();
        }

        /// <summary>
        /// 録画終了ボタン
        /// </summary>
        public void OnClickRecStopButton()
        {
            captureBase.StopCapture();
        }

        /// <summary>
        /// 画面キャプチャ
        /// </summary>
        public void OnClickTakeCameraScreenShotButton()
        {
            CaptureWithCamera();
        }

        public void TakeScreenshot()
        {
            // The callback receives the captured texture and passes it to SaveTexture, as
            // CaptureWithCamera does for the camera capture.
            ScreenshotHelper.iCaptureScreen(texture2D =>
            {
                SaveTexture(texture2D);
            });
        }

        public void CaptureWithCamera()
        {
            ScreenshotHelper.iCaptureWithCamera(m_Camera, texture2D =>
            {
                SaveTexture(texture2D);
            },0,0);
        }

        private void SaveTexture(Texture2D texture2D)
        {
            System.DateTime dt = System.DateTime.Now;
            string year = dt.Year.ToString();
            string month = dt.Month.ToString("00");
            string day = dt.Day.ToString("00");
            string hour = dt.Hour.ToString("00");
            string minute = dt.Minute.ToString("00");
            string second = dt.Second.ToString("00");
            // Fields are zero-padded. Example: 2024-01-02 03:04:05 gives "20240102030405", so
            // different times give different names.
            string time = year + month + day + hour + minute + second;

            // For example, this gives TORRAREX-20240102030405.
            fileName = "TORRAREX-" + time;

            // The returned path is only logged.
            string savedPath = SDev.FileSaveUtil.Instance.SaveTextureAsJPG(texture2D, ApplicationPath, subFolderName, fileName, 90);

            Debug.Log("Result - Texture resolution: " + texture2D.width + " x " + texture2D.height + "\nSaved at: " + savedPath);
        }
    }
}
