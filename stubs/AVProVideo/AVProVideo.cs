// Stand-in for AVPro Video (RenderHeads.Media.AVProVideo): MediaPlayer opens a file path or URL, plays and raises its
// events from Update, as the plugin does; no frame is decoded, so the host ends playback with EndPlayback.
// DisplayUGUI holds the texture it would show.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None, LoadFailed }

    public class MediaPlayerEvent
    {
        public enum EventType { MetaDataReady, ReadyToPlay, Started, FirstFrameReady, FinishedPlaying, Error }

        readonly List<Action<MediaPlayer, EventType, ErrorCode>> m_Calls = new List<Action<MediaPlayer, EventType, ErrorCode>>();
        public void AddListener(Action<MediaPlayer, EventType, ErrorCode> call) { m_Calls.Add(call); }
        public void RemoveListener(Action<MediaPlayer, EventType, ErrorCode> call) { m_Calls.Remove(call); }
        internal void Invoke(MediaPlayer mp, EventType et, ErrorCode ec) { foreach (var call in m_Calls.ToArray()) call(mp, et, ec); }
    }

    public interface IMediaControl
    {
        void SetLooping(bool looping);
        void Play();
    }

    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation { AbsolutePathOrURL }

        [NonSerialized] readonly MediaPlayerEvent m_Events = new MediaPlayerEvent();
        [NonSerialized] readonly PlaybackControl m_Control;
        [NonSerialized] readonly List<(MediaPlayerEvent.EventType, ErrorCode)> m_Pending = new List<(MediaPlayerEvent.EventType, ErrorCode)>();

        public MediaPlayer() { m_Control = new PlaybackControl(this); }

        public MediaPlayerEvent Events { get { return m_Events; } }
        public IMediaControl Control { get { return m_Control; } }

        // A missing file (or an empty path) gives an Error event; a URL is taken as found.
        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            m_Control.playing = false;
            m_Control.path = path;
            bool found = !string.IsNullOrEmpty(path) && (path.Contains("://") || File.Exists(path));
            if (!found) { m_Pending.Add((MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed)); return false; }
            m_Pending.Add((MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None));
            m_Pending.Add((MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None));
            if (autoPlay) m_Control.Play();
            return true;
        }

        // The host's side: the video reaches its end. A looping video starts over; otherwise it stops and FinishedPlaying follows.
        public void EndPlayback()
        {
            if (!m_Control.playing || m_Control.looping) return;
            m_Control.playing = false;
            m_Pending.Add((MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None));
        }

        void Update()
        {
            var due = m_Pending.ToArray();
            m_Pending.Clear();
            foreach (var (et, ec) in due) m_Events.Invoke(this, et, ec);
        }

        sealed class PlaybackControl : IMediaControl
        {
            readonly MediaPlayer player;
            internal string path;
            internal bool looping, playing;
            internal PlaybackControl(MediaPlayer player) { this.player = player; }
            public void SetLooping(bool looping) { this.looping = looping; }
            public void Play()
            {
                if (playing || path == null) return;
                playing = true;
                player.m_Pending.Add((MediaPlayerEvent.EventType.Started, ErrorCode.None));
                player.m_Pending.Add((MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None));
            }
        }
    }

    public class DisplayUGUI : MaskableGraphic
    {
        public Texture _defaultTexture;
    }
}
