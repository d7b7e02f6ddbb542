// Stand-in for Vlc.DotNet.Wpf and Vlc.DotNet.Core (not served here): only the members this suite calls.
using System;
using System.IO;
using System.Windows.Controls;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    /// <summary>
    /// Video surface of WELDEDEX.TeacherSpace.Course MediaShow. It shows nothing; SourceProvider holds the player.
    /// </summary>
    public class VlcControl : Control
    {
        public VlcVideoSourceProvider SourceProvider { get; } = new VlcVideoSourceProvider();
    }

    public class VlcVideoSourceProvider
    {
        /// <summary>Null until CreatePlayer.</summary>
        public VlcMediaPlayer MediaPlayer { get; private set; }

        /// <summary>
        /// Makes the player. The libvlc folder and options are not used: no engine is loaded.
        /// </summary>
        public void CreatePlayer(DirectoryInfo vlcLibDirectory, params string[] options)
        {
            MediaPlayer = new VlcMediaPlayer();
        }
    }
}

namespace Vlc.DotNet.Core
{
    /// <summary>
    /// Player that keeps its media and time; it plays nothing and so logs nothing.
    /// </summary>
    public class VlcMediaPlayer
    {
#pragma warning disable 67 // raised by the engine, which the stand-in does not have
        public event EventHandler<VlcMediaPlayerLogEventArgs> Log;
#pragma warning restore 67

        public Uri Media { get; private set; }

        /// <summary>Playback time in milliseconds.</summary>
        public long Time { get; set; }

        public void Play(Uri media)
        {
            Media = media;
        }

        /// <summary>Stops playback: the time goes back to the start.</summary>
        public void Stop()
        {
            Time = 0;
        }
    }

    public class VlcMediaPlayerLogEventArgs : EventArgs
    {
        public string Level { get; private set; }

        public string Message { get; private set; }

        public string Module { get; private set; }
    }
}
