/*
 * A window with play and stop buttons driving a VLC player control. The first play click creates
 * the player from the libvlc\win-x86 folder under the application's base directory. Each play
 * click then plays clip.mp4 from that base directory. Stop does nothing until a player exists.
 */
using Prism.Ioc;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Vlc.DotNet.Core;

namespace WELDEDEX.TeacherSpace.Course.Views
{
    /// <summary>
    /// MediaShow.xaml 的交互逻辑
    /// </summary>
    public partial class MediaShow : Window
    {
        public MediaShow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            Task.Run(() =>
            {
                this.Dispatcher.Invoke(()=>
                {
                }); 
            }
            );
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            var entryPath = System.AppDomain.CurrentDomain.BaseDirectory;
            var curDir = new DirectoryInfo(Path.Combine(entryPath, @"libvlc\win-x86"));
            var options = new string[]
            {
            };
            // The player is created once; later clicks reuse it and simply call Play again.
            if (mediaPlayer.SourceProvider.MediaPlayer == null)
            {
            mediaPlayer.SourceProvider.CreatePlayer(curDir, options);
            
            mediaPlayer.SourceProvider.MediaPlayer.Log += (_, args) =>
            {
                var message = $"libVlc : {args.Level} {args.Message} @ {args.Module}";
            };
            }
            // BaseDirectory normally ends with a path separator, so appending the file name
            // directly forms the full path.
            mediaPlayer.SourceProvider.MediaPlayer.Play(new Uri($@"{entryPath}clip.mp4"));
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Before the first play there is no player, so the click returns without effect.
            if (mediaPlayer.SourceProvider.MediaPlayer == null)
            {
                return;
            }
            mediaPlayer.SourceProvider.MediaPlayer.Stop();
        }
    }
}
