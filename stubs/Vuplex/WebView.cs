// Stand-in for Vuplex 3D WebView: prefabs whose web view keeps the URL it is given; no browser engine behind it.
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public interface IWebView
    {
        string Url { get; }

        void LoadUrl(string url);
    }

    sealed class StandInWebView : IWebView
    {
        public string Url { get; private set; }

        public void LoadUrl(string url)
        {
            Url = url;
            Debug.Log("WebView LoadUrl " + url);
        }
    }

    /// Initializes on Init() or in Start, whichever comes first: a frame later it loads InitialUrl (unless a URL was loaded
    /// meanwhile) and raises Initialized. WebView exists from the start so LoadUrl may come early.
    public class BaseWebViewPrefab : MonoBehaviour
    {
        public string InitialUrl;

        public event EventHandler Initialized;

        StandInWebView webView;
        bool initializing;

        public IWebView WebView => webView ??= new StandInWebView();

        protected void Start() => Init();

        public void Init()
        {
            if (initializing)
            {
                return;
            }
            initializing = true;
            PlayerLoopHelper.NextFrame(() =>
            {
                if (!this)
                {
                    return;
                }
                if (WebView.Url == null && !string.IsNullOrEmpty(InitialUrl))
                {
                    WebView.LoadUrl(InitialUrl);
                }
                Initialized?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class WebViewPrefab : BaseWebViewPrefab
    {
    }

    public class CanvasWebViewPrefab : BaseWebViewPrefab
    {
        public static CanvasWebViewPrefab Instantiate() => new GameObject("CanvasWebViewPrefab").AddComponent<CanvasWebViewPrefab>();
    }

    public static class StandaloneWebView
    {
        public static bool AudioAndVideoCaptureEnabled { get; private set; }

        public static void SetAudioAndVideoCaptureEnabled(bool enabled) => AudioAndVideoCaptureEnabled = enabled;
    }
}
