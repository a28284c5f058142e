/*
 * Plays the parent panel's video through one of two backends: a URL containing the Vimeo domain
 * goes to the Vimeo player child, and any other URL goes to the AVPro media player. Loading first
 * sends a HEAD request to the URL and opens the video only if the request succeeds. The AVPro
 * player is opened without autoplay. When its first frame is ready and the panel asks for
 * autoplay, the handler shows the plain or chroma-key plane and starts playback. Event handlers
 * are attached on enable and removed on disable, and the Vimeo events are only logged.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using System.Collections;
using RenderHeads.Media.AVProVideo;
using Vimeo.Player;

namespace TorraRex
{
    public class VideoPlayer : MonoBehaviour
    {
        private VideoPanel videoPanel;

        private MediaPlayer mediaPlayer;
        private VimeoPlayer vimeoPlayer;

        private GameObject videoPlaneDefault;
        private GameObject videoPlaneChromaKey;

        private bool useVimeo;

        /// <summary>
        /// Child lookups happen in Awake because OnEnable, which Unity calls after Awake but before
        /// Start, already uses mediaPlayer and vimeoPlayer. A missing child makes these lines
        /// throw.
        /// </summary>
        private void Awake()
        {

            mediaPlayer = transform.Find("MediaPlayer").GetComponent<MediaPlayer>();
            videoPlaneDefault = transform.Find("VideoPlane-Default").gameObject;
            videoPlaneChromaKey = transform.Find("VideoPlane-ChromaKey").gameObject;
            vimeoPlayer = transform.Find("[VimeoPlayer]").gameObject.GetComponent<VimeoPlayer>();

        }

        private void Start()
        {
            // The panel settings come from the parent object and are read only here, so
            // SetVideoURL or LoadVideo called before Start would find videoPanel still unset.
            videoPanel = transform.parent.GetComponent<VideoPanel>();
            CheckVimeo(videoPanel.url);
            if (videoPanel.autoPlay)
            {
                LoadVideo();
            }
        }

        void OnEnable()
        {
            mediaPlayer.Events.AddListener(OnVideoEvent);
            vimeoPlayer.OnStart += OnStartVimeo;
            vimeoPlayer.OnVideoMetadataLoad += OnVideoMetadataLoadVimeo;
            vimeoPlayer.OnFrameReady += OnFrameReadyVimeo;
            vimeoPlayer.OnVideoStart += OnVideoStartVimeo;
            vimeoPlayer.OnLoadError += OnLoadErrorVimeo;
        }

        private void OnDisable()
        {
            mediaPlayer.Events.RemoveListener(OnVideoEvent);
            vimeoPlayer.OnStart -= OnStartVimeo;
            vimeoPlayer.OnVideoMetadataLoad -= OnVideoMetadataLoadVimeo;
            vimeoPlayer.OnFrameReady -= OnFrameReadyVimeo;
            vimeoPlayer.OnVideoStart -= OnVideoStartVimeo;
            vimeoPlayer.OnLoadError -= OnLoadErrorVimeo;
        }

        public void SetVideoURL(string url)
        {
            videoPanel.url = url;
            // This only records the URL and picks the backend; call LoadVideo afterwards to open
            // it.
            CheckVimeo(url);
        }

        private void CheckVimeo(string url)
        {
            // The backend is picked by a substring match on the URL, and the Vimeo child is active
            // only while it is the chosen backend.
            if (url.Contains("vimeo.com"))
            {
                vimeoPlayer.gameObject.SetActive(true);
                useVimeo = true;
            }
            else
            {
                vimeoPlayer.gameObject.SetActive(false);
                useVimeo = false;
            }
        }

        public void LoadVideo()
        {
            // The coroutine is started by its method name, so renaming CheckURL breaks this call
            // without a compile error.
            StartCoroutine("CheckURL");
        }

        IEnumerator CheckURL()
        {
            if (videoPanel.url != null)
            {

                Debug.Log(videoPanel.url);

                // Loop is set on the AVPro player even when the Vimeo backend will be used.
                mediaPlayer.m_Loop = videoPanel.loop;

                // The HEAD request checks that the URL answers without downloading the body. On a
                // network or HTTP error the video is not opened and only a log entry is written.
                using (UnityWebRequest webRequest = UnityWebRequest.Head(videoPanel.url))
                {
                    yield return webRequest.SendWebRequest();
                    if (webRequest.isNetworkError || webRequest.isHttpError)
                    {
                        Debug.Log("AVPro Video：" + webRequest.error);
                    }
                    else
                    {

                        if (useVimeo)
                        {
                            vimeoPlayer.LoadVideo(videoPanel.url);

                        }
                        else
                        {
                            // The false argument opens the video without autoplay, so the
                            // FirstFrameReady case of OnVideoEvent starts playback.
                            mediaPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoPanel.url, false);
                        }
                    }
                }
            }
        }

        public void PlayVideo()
        {
            // Plays whichever backend the last CheckVimeo call selected.
            if (useVimeo)
            {
                vimeoPlayer.Play();
            }
            else
            {
                mediaPlayer.Play();
            }
        }

        private void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
        {
            // Most cases only log; FirstFrameReady and FinishedPlaying also change which plane is
            // visible.
            switch (et)
            {
                case MediaPlayerEvent.EventType.MetaDataReady:
                    Debug.Log("AVPro: MetaDataReady");
                    break;
                case MediaPlayerEvent.EventType.ReadyToPlay:
                    Debug.Log("AVPro: ReadyToPlay");
                    break;
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    Debug.Log("AVPro: FirstFrameReady");
                    // With autoPlay off, this case neither activates a plane nor plays.
                    if (videoPanel.autoPlay)
                    {
                        videoPlaneDefault.SetActive(true);
                        // Exactly one plane ends up active: either the chroma-key plane with its
                        // material values set, or the default plane.
                        if (videoPanel.chromaKey)
                        {
                            videoPlaneDefault.SetActive(false);
                            videoPlaneChromaKey.SetActive(true);
                            SetChromaKeyValue();
                        }
                        else
                        {
                            videoPlaneDefault.SetActive(true);
                            videoPlaneChromaKey.SetActive(false);
                        }
                        mp.Control.Play();
                    }
                    break;
                case MediaPlayerEvent.EventType.Started:
                    Debug.Log("AVPro: Started");
                    break;
                case MediaPlayerEvent.EventType.FinishedPlaying:
                    Debug.Log("AVPro: FinishedPlaying");
                    // Only the default plane is hidden when playback ends.
                    videoPlaneDefault.SetActive(false);
                    break;
                case MediaPlayerEvent.EventType.Closing:
                    Debug.Log("AVPro: Closing");
                    break;
                case MediaPlayerEvent.EventType.Stalled:
                    Debug.Log("AVPro: Stalled");
                    break;
                case MediaPlayerEvent.EventType.Unstalled:
                    Debug.Log("AVPro: Unstalled");
                    break;
                case MediaPlayerEvent.EventType.StartedBuffering:
                    Debug.Log("AVPro: StartedBuffering");
                    break;
                case MediaPlayerEvent.EventType.FinishedBuffering:
                    Debug.Log("AVPro: FinishedBuffering");
                    break;
                case MediaPlayerEvent.EventType.Error:
                    Debug.Log("AVPro Event Error: " + errorCode);
                    break;
                case MediaPlayerEvent.EventType.SubtitleChange:
                    Debug.Log("AVPro: SubtitleChange");
                    break;
                case MediaPlayerEvent.EventType.PropertiesChanged:
                    Debug.Log("AVPro: PropertiesChanged");
                    break;
                case MediaPlayerEvent.EventType.ResolutionChanged:
                case MediaPlayerEvent.EventType.StartedSeeking:
                case MediaPlayerEvent.EventType.FinishedSeeking:
                    break;
            }
        }

        private void OnStartVimeo()
        {
            Debug.Log("Vimeo: OnStart");
        }
        private void OnVideoMetadataLoadVimeo()
        {
            Debug.Log("Vimeo: OnVideoMetadataLoad");
        }
        private void OnFrameReadyVimeo()
        {
            Debug.Log("Vimeo: OnFrameReady");
        }
        private void OnVideoStartVimeo()
        {
            Debug.Log("Vimeo: OnVideoStart");
        }
        private void OnLoadErrorVimeo()
        {
            Debug.Log("Vimeo: OnLoadError");
        }


        public void SetChromaKeyValue()
        {
            // Renderer.material gives this renderer its own material instance, so the key values
            // affect only this plane.
            Material material = videoPlaneChromaKey.GetComponent<Renderer>().material;
            material.SetColor("_ChromaKeyColor", videoPanel.chromaKeyColor);
            material.SetFloat("_ChromaKeyHueRange", videoPanel.chromaKeyHueRange);
            material.SetFloat("_ChromaKeySaturationRange", videoPanel.chromaKeySaturationRang);
            material.SetFloat("_ChromaKeyBrightnessRange", videoPanel.chromaKeyBrightnessRange);
        }



    }
}
