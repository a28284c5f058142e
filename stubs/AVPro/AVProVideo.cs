// Stand-in for AVPro Video (RenderHeads) 1.x: a MediaPlayer that keeps the media it opens, logs opens and stops, and raises its events; no decoding.
using System;
using System.IO;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode
    {
        None = 0,
        LoadFailed = 100,
    }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
            SubtitleChange,
            Stalled,
            Unstalled,
            ResolutionChanged,
            StartedSeeking,
            FinishedSeeking,
            StartedBuffering,
            FinishedBuffering,
            PropertiesChanged,
        }
    }

    public interface IMediaControl
    {
        void Play();
        void Pause();
        void Stop();
    }

    /// Opening raises MetaDataReady and ReadyToPlay a frame later (or Error / LoadFailed for a missing local file), then
    /// FirstFrameReady the frame after; playing raises Started a frame later. Events are raised on the loop thread.
    public class MediaPlayer : MonoBehaviour, IMediaControl
    {
        public enum FileLocation
        {
            AbsolutePathOrURL,
            RelativeToProjectFolder,
            RelativeToStreamingAssetsFolder,
            RelativeToDataFolder,
            RelativeToPersistentDataFolder,
        }

        public FileLocation m_VideoLocation;
        public string m_VideoPath;
        public bool m_AutoStart = true;
        /// <summary>
        /// Never read here: the stub's playback has no end, so it neither loops nor raises
        /// FinishedPlaying, unlike AVPro Video, where m_Loop restarts the media when it reaches its
        /// end.
        /// </summary>
        public bool m_Loop;

        readonly MediaPlayerEvent events = new MediaPlayerEvent();
        bool opened, playing;
        int openCount;

        public MediaPlayerEvent Events => events;

        public IMediaControl Control => opened ? this : null;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_VideoLocation = location;
            m_VideoPath = path;
            m_AutoStart = autoPlay;
            opened = playing = false;
            Debug.Log("AVPro OpenVideoFromFile " + path);
            int open = ++openCount;
            bool found = !string.IsNullOrEmpty(path)
                && (Uri.TryCreate(path, UriKind.Absolute, out var uri) && !uri.IsFile || File.Exists(FullPath(location, path)));
            Later(open, () =>
            {
                if (!found)
                {
                    events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                    return;
                }
                opened = true;
                events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
                events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (m_AutoStart)
                {
                    Play();
                }
                Later(open, () => events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None));
            });
            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// Project-folder and data-folder paths both resolve under Engine.DataRoot here, while
        /// AVPro Video resolves the first against the folder above Application.dataPath and the
        /// second against Application.dataPath itself.
        /// </summary>
        static string FullPath(FileLocation location, string path) => location switch
        {
            FileLocation.RelativeToStreamingAssetsFolder => Path.Combine(Application.streamingAssetsPath, path),
            FileLocation.RelativeToPersistentDataFolder => Path.Combine(Application.persistentDataPath, path),
            FileLocation.RelativeToProjectFolder or FileLocation.RelativeToDataFolder => Path.Combine(UnityEngine.StandIn.Engine.DataRoot, path),
            _ => path,
        };

        /// Runs the action next frame unless the player was destroyed or opened something else meanwhile.
        void Later(int open, Action action) => PlayerLoopHelper.NextFrame(() =>
        {
            if (this && open == openCount)
            {
                action();
            }
        });

        public void Play()
        {
            if (!opened || playing)
            {
                return;
            }
            playing = true;
            Later(openCount, () => events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None));
        }

        public void Pause() => playing = false;

        public void Stop()
        {
            playing = false;
            Debug.Log("AVPro Stop " + m_VideoPath);
        }
    }
}
