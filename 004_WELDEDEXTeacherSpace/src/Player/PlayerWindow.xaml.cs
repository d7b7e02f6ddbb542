using System;
using System.Threading.Tasks;
using System.Windows;

namespace WELDEDEX.TeacherSpace.Player
{
    /// <summary>
    /// Plays the phone camera's live stream (rtsp://…/StreamPhone) and turns it with the phone.
    /// </summary>
    public partial class PlayerWindow : Window
    {
        public PlayerWindow()
        {
            InitializeComponent();
        }

        /// <summary>Orientation reported by the phone: 1 upright, each step a quarter turn.</summary>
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
