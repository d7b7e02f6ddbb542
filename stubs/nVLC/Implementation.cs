// Stand-in for nVLC (not served here): only the members this suite calls.
using System;
using System.Collections.Generic;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;

namespace Implementation
{
    /// <summary>
    /// Makes players. No media engine is loaded: the players keep their settings and raise the
    /// events of the calls made on them, but decode and show nothing.
    /// </summary>
    public class MediaPlayerFactory : IMediaPlayerFactory
    {
        public T CreatePlayer<T>() where T : IPlayer
        {
            return (T)(IPlayer)new Player();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A file or stream address. Nothing is read from it, so Parse finds no tracks and reports a
    /// length of 0.
    /// </summary>
    public class FileMedia : IMedia
    {
        public FileMedia(IMediaPlayerFactory factory, string url, params string[] options)
        {
        }

        public MediaEvents Events { get; } = new MediaEvents();

        public IEnumerable<MediaTrackInfo> TracksInfoEx { get; } = new MediaTrackInfo[0];

        public void Parse(bool sync = false)
        {
            Events.RaiseDurationChanged(this, 0);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Player that keeps volume, mute, position and the opened media. Open raises PlayerOpening,
    /// Play PlayerPlaying, Stop PlayerStopped (after rewinding), and setting Position raises
    /// PlayerPositionChanged; Pause changes nothing.
    /// </summary>
    internal class Player : IAudioPlayer, IVideoPlayer
    {
        private float position;

        public MediaPlayerEvents Events { get; } = new MediaPlayerEvents();

        public int Volume { get; set; } = 100;

        public bool Mute { get; set; }

        public IntPtr WindowHandle { get; set; }

        public IMedia Media { get; private set; }

        public float Position
        {
            get { return position; }
            set
            {
                position = value;
                Events.RaisePositionChanged(this, value);
            }
        }

        public void Open(IMedia media)
        {
            Media = media;
            Events.RaiseOpening(this);
        }

        public void Play()
        {
            Events.RaisePlaying(this);
        }

        public void Pause()
        {
        }

        public void Stop()
        {
            position = 0;
            Events.RaiseStopped(this);
        }

        public void Dispose()
        {
            Media = null;
        }
    }
}
