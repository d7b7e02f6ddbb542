using System;
using System.Threading.Tasks;
using System.Windows;

namespace WELDEDEX.TeacherSpace.Player
{
    /// <summary>
    /// 播放手机摄像头的实时流（rtsp://…/StreamPhone），并随手机旋转
    /// </summary>
    public partial class PlayerWindow : Window
    {
        public PlayerWindow()
        {
            InitializeComponent();
        }

        /// <summary>手机报告的方向：1 为竖直，每加一为旋转四分之一圈</summary>
        public int Orient { get; set; } = 1;

        public Size LocalScreen { get; set; }

        public Size PhoneSize { get; set; }

        public Task PlayAsync(string address)
        {
            RotatePlayer(Orient);
            Player.Source = new Uri(address);
            Player.Play();
            return Task.CompletedTask;
        }

        public void Pause()
        {
            Player.Pause();
        }

        public void RotatePlayer(int orientation)
        {
            Orient = orientation;
            Rotation.Angle = (orientation - 1) * 90;
        }

        protected override void OnClosed(EventArgs e)
        {
            Player.Close();
            base.OnClosed(e);
        }
    }
}
