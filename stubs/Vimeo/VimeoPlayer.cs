// Stand-in for the Vimeo Unity SDK's VimeoPlayer: keeps the video URL and raises the player's events; no streaming.
using System.Text.RegularExpressions;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Vimeo.Player
{
    /// OnStart in Start; LoadVideo raises OnVideoMetadataLoad and OnFrameReady a frame later (OnLoadError when the URL
    /// holds no video id); Play raises OnVideoStart a frame later once loaded.
    public class VimeoPlayer : MonoBehaviour
    {
        public delegate void VimeoEvent();

        public event VimeoEvent OnStart;
        public event VimeoEvent OnVideoMetadataLoad;
        public event VimeoEvent OnVideoStart;
        public event VimeoEvent OnFrameReady;
        public event VimeoEvent OnLoadError;

        public string vimeoVideoUrl;
        bool loaded, playing;

        void Start() => OnStart?.Invoke();

        public void LoadVideo(string url)
        {
            vimeoVideoUrl = url;
            loaded = playing = false;
            bool valid = url != null && Regex.IsMatch(url, @"vimeo\.com/(.*/)?\d+");
            PlayerLoopHelper.NextFrame(() =>
            {
                if (!this || url != vimeoVideoUrl)
                {
                    return;
                }
                if (!valid)
                {
                    OnLoadError?.Invoke();
                    return;
                }
                loaded = true;
                OnVideoMetadataLoad?.Invoke();
                OnFrameReady?.Invoke();
            });
        }

        public void Play()
        {
            if (playing)
            {
                return;
            }
            playing = true;
            PlayerLoopHelper.NextFrame(() =>
            {
                if (this && loaded && playing)
                {
                    OnVideoStart?.Invoke();
                }
            });
        }
    }
}
