// Stand-in for nVLC (not served here): only the members this suite calls.
using System;
using System.Windows.Controls;
using Declarations;
using Declarations.Players;
using Implementation;

namespace nVLC.WpfControl
{
    /// <summary>
    /// Video surface of lanvoto.reader WpfVideoPlayer.xaml. It shows nothing; its Provider holds the player.
    /// </summary>
    public class VlcControl : Control, IDisposable
    {
        public VlcProvider Provider { get; } = new VlcProvider();

        /// <summary>
        /// Releases the player and its factory; may be called off the UI thread.
        /// </summary>
        public void Dispose()
        {
            Provider.Player?.Dispose();
            Provider.Factory?.Dispose();
        }
    }

    public class VlcProvider
    {
        public IMediaPlayerFactory Factory { get; private set; }

        public IVideoPlayer Player { get; private set; }

        public void CreatePlayer(MediaPlayerMode mode)
        {
            Factory = new MediaPlayerFactory();
            Player = Factory.CreatePlayer<IVideoPlayer>();
        }
    }
}
