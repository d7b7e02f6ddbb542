// Stand-in for nVLC (not served here): only the members this suite calls.
using System;
using System.Collections.Generic;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;

namespace Declarations
{
    /// <summary>
    /// How a player is set up: the suite passes File/Live (lanvoto.reader VideoPlayer) and
    /// FilePlay/LiveRTSP (lanvoto.reader WpfVideoPlayer). The stand-in treats them alike.
    /// </summary>
    public enum MediaPlayerMode
    {
        File,
        Live,
        FilePlay,
        LiveRTSP
    }

    public interface IMediaPlayerFactory : IDisposable
    {
        T CreatePlayer<T>() where T : IPlayer;
    }
}

namespace Declarations.Media
{
    public interface IMedia : IDisposable
    {
        MediaEvents Events { get; }

        /// <summary>Tracks found by Parse.</summary>
        IEnumerable<MediaTrackInfo> TracksInfoEx { get; }

        void Parse(bool sync = false);
    }

    public enum TrackType
    {
        Video
    }

    public class MediaTrackInfo
    {
        public TrackType TrackType { get; set; }
    }

    public class VideoTrack : MediaTrackInfo
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}

namespace Declarations.Players
{
    public interface IPlayer : IDisposable
    {
        MediaPlayerEvents Events { get; }

        /// <summary>0..100; 0 is silent.</summary>
        int Volume { get; set; }

        bool Mute { get; set; }

        /// <summary>Playback position as a fraction of the media, 0..1.</summary>
        float Position { get; set; }

        void Open(IMedia media);

        void Play();

        void Pause();

        void Stop();
    }

    public interface IAudioPlayer : IPlayer
    {
    }

    public interface IVideoPlayer : IPlayer
    {
        /// <summary>Window the video is drawn into.</summary>
        IntPtr WindowHandle { get; set; }
    }
}

namespace Declarations.Events
{
    public class MediaPlayerPositionChanged : EventArgs
    {
        public MediaPlayerPositionChanged(float newPosition)
        {
            NewPosition = newPosition;
        }

        public float NewPosition { get; private set; }
    }

    public class MediaPlayerTimeChanged : EventArgs
    {
        /// <summary>Milliseconds from the start.</summary>
        public long NewTime { get; private set; }
    }

    public class MediaPlayerBuffering : EventArgs
    {
        /// <summary>Percent buffered, 0..100.</summary>
        public float NewCache { get; private set; }
    }

    public class MediaDurationChange : EventArgs
    {
        public MediaDurationChange(long newDuration)
        {
            NewDuration = newDuration;
        }

        /// <summary>Length in milliseconds.</summary>
        public long NewDuration { get; private set; }
    }

    public class MediaStateChange : EventArgs
    {
    }

#pragma warning disable 67 // events of playback itself, which the stand-in never does
    /// <summary>
    /// A player's events; the player raises them on the thread of the call that caused them.
    /// </summary>
    public class MediaPlayerEvents
    {
        public event EventHandler<MediaPlayerPositionChanged> PlayerPositionChanged;
        public event EventHandler<MediaPlayerTimeChanged> TimeChanged;
        public event EventHandler<MediaPlayerBuffering> PlayerBuffering;
        public event EventHandler MediaEnded;
        public event EventHandler PlayerStopped;
        public event EventHandler PlayerPlaying;
        public event EventHandler PlayerOpening;
        public event EventHandler PlayerEncounteredError;

        internal void RaisePositionChanged(object sender, float position)
        {
            PlayerPositionChanged?.Invoke(sender, new MediaPlayerPositionChanged(position));
        }

        internal void RaiseStopped(object sender)
        {
            PlayerStopped?.Invoke(sender, EventArgs.Empty);
        }

        internal void RaisePlaying(object sender)
        {
            PlayerPlaying?.Invoke(sender, EventArgs.Empty);
        }

        internal void RaiseOpening(object sender)
        {
            PlayerOpening?.Invoke(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A media's events.
    /// </summary>
    public class MediaEvents
    {
        public event EventHandler<MediaDurationChange> DurationChanged;
        public event EventHandler<MediaStateChange> StateChanged;

        internal void RaiseDurationChanged(object sender, long duration)
        {
            DurationChanged?.Invoke(sender, new MediaDurationChange(duration));
        }
    }
#pragma warning restore 67
}
