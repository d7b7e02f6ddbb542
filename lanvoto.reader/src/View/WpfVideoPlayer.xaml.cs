/*
 * Plays one local file or live stream through an nVLC player in a borderless WPF window, with seek
 * and volume sliders, a play toggle, window sizing and bars that hide when the mouse is idle. The
 * two-argument constructor stores the path and title and wires the overlay handlers. Window_Loaded
 * then creates the player, subscribes to its events, opens and parses the media off the UI thread,
 * and starts a one-second idle timer. Player and media events arrive off the UI thread and are
 * passed through the Dispatcher to update the time labels, the timeline slider and the buffering
 * text. mPlayFlg, mMedia and mIsDrag are shared by the click handlers, the timer and the player
 * callbacks, and both closing and end of media stop the player and dispose the media.
 */
using SELMELIO.Logs;
using lanvoto.utility.View;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SELMELIO.SelvaRa.ViewModel;
using nVLC.WpfControl;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Threading;
using Declarations.Players;
using Declarations.Media;
using Declarations;
using Declarations.Events;
using Implementation;
using System.Windows.Interop;
using System.Drawing.Imaging;
using SELMELIO.WinAPI;
using IPlayer = Declarations.Players.IPlayer;
using System.Windows.Threading;
using SELMELIO.Utilities;
using SELMELIO.ZaldeNix;
using Newtonsoft.Json;
using SELMELIO.Models;
using SELMELIO.Windows;
using System.Windows.Shell;

namespace lanvoto.reader.View
{
    /// <summary>
    /// WpfVideoPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class WpfVideoPlayer : SDKBaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Starting volume for the player and the slider, the volume StopPlayMedia restores, and
        /// the first remembered volume for unmuting.
        /// </summary>
        private static readonly int DEFAULT_VOL = 100;
        /// <summary>
        /// Idle timer. Window_Loaded sets its interval to 1000 ms. Elapsed fires on a thread-pool
        /// thread, so mTimer_Elapsed posts its work to the Dispatcher.
        /// </summary>
        System.Timers.Timer mTimer = new System.Timers.Timer();

        private SELMELIO.SelvaRa.ViewModel.MVPlayerViewModel mMVPlayerVM;
        /// <summary>
        /// True means playing or about to play. Because it defaults to true, Window_Loaded starts
        /// playback at once. Setting it to false before Loaded opens the window paused, and no
        /// media is created until the play button is pressed.
        /// </summary>
        public bool mPlayFlg { get; set; } = true;
        private string mTitle;
        private string mFilePath = String.Empty;
        /// <summary>
        /// Set while the timeline thumb is being dragged. The position and time callbacks skip the
        /// slider and label during that time, so the engine's reports don't pull the thumb back
        /// under the mouse.
        /// </summary>
        private volatile bool mIsDrag;
        /// <summary>
        /// Current media. It is null before the first open when autoplay is off, and again after
        /// Events_MediaEnded disposes it; in both cases btnPlay_Click creates and opens a new one.
        /// </summary>
        IMedia mMedia;
        /// <summary>
        /// Length in milliseconds, taken from DurationChanged. Timeline fractions are multiplied by
        /// it to get a time, so it stays 0 until that event arrives.
        /// </summary>
        long mMediaDuration;
        /// <summary>
        /// First video track found when the duration is reported. AdjustVlcSize uses its width and
        /// height as the aspect ratio.
        /// </summary>
        VideoTrack mVideoTrack;
        Storyboard mLogoRotation;
        private double _videoRotate = 0;
        /// <summary>
        /// Volume saved by btnSound_Click when muting and restored when unmuting.
        /// </summary>
        private int mMuteVol = DEFAULT_VOL;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Read only in InitVlcPlayer, so it must be set before the window loads. When true, the
        /// player starts at volume 0.
        /// </summary>
        public bool IsMute { get; set; }

        /// <summary>
        /// Bound in XAML to the RotateTransform in vlcControl's LayoutTransform. Because this is a
        /// layout transform, 90 or 270 degrees also swaps the width and height used to lay out the
        /// control. The setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        public double VideoRotate { 
            get { return _videoRotate; }
            set
            {
                if (value == _videoRotate)
                {
                    return;
                }
                _videoRotate = value;
                OnPropertyChanged("VideoRotate");
            }
        }
        /// <summary>
        /// Called on the UI thread after the media has ended, been disposed and the controls have
        /// been reset.
        /// </summary>
        public Action EndOfPlay { get; set; }

        /// <summary>
        /// Read only in InitVlcPlayer to choose the player mode, so it must be set before Loaded.
        /// RtspPlay is the play toggle that goes with this mode.
        /// </summary>
        public bool IsLivePlayer { get; set; } = false;

        public WpfVideoPlayer()
        {
            InitializeComponent();
            // The base window runs ClosingMethod while closing, which stops playback and releases
            // the player.
            this.ExcuteMethodOnClosing += ClosingMethod;
            ShowSDKMessageMethod = SendSDKMessage;
        }
        /// <summary>
        /// 将数据发送给内页
        /// </summary>
        /// <param name="obj"></param>
        private void SendSDKMessage(ToastInfo obj)
        {
            // Forwards toast data over the message bus under the inner-book token. The base window
            // calls this through ShowSDKMessageMethod.
            SELMELIO.Utilities.MessageBus.Default.Send(obj, SdkConstants.MESSAGEBUS_TOKEN_INNERBOOK);
        }

        public WpfVideoPlayer(string strFilePath, string strTitle)
            : this()
        {
            mMVPlayerVM = new SELMELIO.SelvaRa.ViewModel.MVPlayerViewModel();

            // Window_StateChanged and StopPlayMedia both read mMVPlayerVM, which is set only in
            // this constructor.
            this.DataContext = mMVPlayerVM;
            this.mFilePath = strFilePath;

            this.mTitle = strTitle;
            // The as-cast gives null if the resource is not a Storyboard, which is why every use
            // goes through ?.
            this.mLogoRotation = this.FindResource("RotateStoryboard") as Storyboard;
            InitOverlay();
        }

        #region 控件部分

        private void InitOverlay()
        {
            // The value is set before the ValueChanged handler is attached below, so it does not
            // reach the player, which does not exist yet.
            this.sliderVolumeLine.Value = DEFAULT_VOL;
            this.MouseMove += MPlayerOverlay_MouseMove;
            this.KeyDown += MPlayerOverlay_KeyDown;

            this.sliderVolumeLine.ValueChanged += sliderVolumeLine_ValueChanged;
            this.btnSound.Click += btnSound_Click;
            this.sliderTimeLine.ValueChanged += sliderTimeLine_ValueChanged;
            this.btnPlay.Click += btnPlay_Click;
            this.gridTitle.MouseLeftButtonDown += gridTitle_MouseLeftButtonDown;
            // Drag start and end are routed events raised by the slider's inner Thumb, so they are
            // caught with AddHandler on the slider.
            this.sliderTimeLine.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(this.sliderTimeLine_DragStarted));
            this.sliderTimeLine.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(this.sliderTimeLine_DragCompleted));
        }

        private void InitVlcPlayer()
        {
            // Live streams use the LiveRTSP mode and everything else uses FilePlay.
            if (IsLivePlayer)
            {
                vlcControl.Provider.CreatePlayer(MediaPlayerMode.LiveRTSP);
            }
            else
            {
                vlcControl.Provider.CreatePlayer(MediaPlayerMode.FilePlay);
            }
            if (IsMute)
            {
                vlcControl.Provider.Player.Volume = 0;
            }
            else
            {
                vlcControl.Provider.Player.Volume = DEFAULT_VOL;
            }
            // Each handler is attached once per player. Most of them marshal to the Dispatcher
            // because the engine raises them on its own threads.
            this.vlcControl.Provider.Player.Events.PlayerPositionChanged += Events_PlayerPositionChanged;
            this.vlcControl.Provider.Player.Events.TimeChanged += Events_TimeChanged;
            this.vlcControl.Provider.Player.Events.MediaEnded += Events_MediaEnded;
            this.vlcControl.Provider.Player.Events.PlayerStopped += Events_PlayerStopped;
            this.vlcControl.Provider.Player.Events.PlayerPlaying += Events_PlayerPlaying;
            this.vlcControl.Provider.Player.Events.PlayerOpening += Events_PlayerOpening;
            this.vlcControl.Provider.Player.Events.PlayerEncounteredError += Events_PlayerEncounteredError;
            this.vlcControl.Provider.Player.Events.PlayerBuffering += Events_PlayerBuffering;

            if (mPlayFlg)
            {
                mMedia = MediaPlayerHelper.CreateMedia(vlcControl.Provider.Factory, this.mFilePath);
                // Removing the handler before adding it keeps exactly one subscription, even if
                // the same media is wired twice.
                this.mMedia.Events.DurationChanged -= Events_DurationChanged;
                this.mMedia.Events.DurationChanged += Events_DurationChanged;
                // Open and Parse run on a background task so the UI thread stays free. Parse fills
                // in the duration and tracks, which arrive through Events_DurationChanged.
                TaskEx.Run(() =>
                            {
                                this.vlcControl.Provider.Player.Open(mMedia);
                                this.mMedia.Parse();
                                // After Open and Parse finish, Stop and then Play are posted back
                                // to the UI thread at Loaded priority. The ?. skips both calls if
                                // the player is already gone.
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                                {
                                    this.vlcControl.Provider.Player?.Stop();
                                    this.vlcControl.Provider.Player?.Play();

                                }));
                            });
            }
            else
            {
                // With autoplay off, only the glyph changes. No media is created until
                // btnPlay_Click.
                playText.Text = "\xE633";
            }
        }


        /// <summary>
        /// Any mouse movement brings back both bars and the cursor that mTimer_Elapsed hides.
        /// </summary>
        void MPlayerOverlay_MouseMove(object sender, MouseEventArgs e)
        {
            if (gridControl.Visibility != System.Windows.Visibility.Visible)
            {
                this.gridControl.Visibility = System.Windows.Visibility.Visible;

            }
            if (gridTitle.Visibility != System.Windows.Visibility.Visible)
            {
                this.gridTitle.Visibility = System.Windows.Visibility.Visible;

            }
            this.Cursor = Cursors.Arrow;
        }
        void MPlayerOverlay_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window. Space toggles playback through the same path as the play
            // button.
            if (e.Key == Key.Escape)
            {
                btnClose_Click(sender, null);
            }

            if (e.Key == Key.Escape && WindowState == WindowState.Maximized)
            {
                btnMaxWindow_Click(sender, null);
            }
            if (e.Key == Key.Space)
            {
                btnPlay_Click(null, null);
            }
        }

        /// <summary>
        /// Close runs the base window's closing logic, including ClosingMethod. Any failure is
        /// logged, not rethrown.
        /// </summary>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With WindowStyle None the window has no system title bar, so the title grid handles
            // both jobs: a double-click toggles maximize, and a press drags the window.
            if (e.ClickCount == 2)
            {
                btnMaxWindow_Click(sender, e);
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
                return;
            }
        }

        void btnMaxWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Window_StateChanged reverts state changes it did not make. It is detached while
                // this handler changes the state, and the finally block reattaches it even if
                // something throws.
                this.StateChanged -= Window_StateChanged;
                if (this.WindowState != System.Windows.WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;

                    this.maxText.Text = "\xE62B";
                    this.maxText1.Text = "\xE62B";
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                    // On restore, the window is resized to the video aspect ratio.
                    AdjustVlcSize();
                    this.maxText.Text = "\xE60F";
                    this.maxText1.Text = "\xE60F";
                }
            }
            finally
            {
                this.StateChanged += Window_StateChanged;

            }
        }

        void btnMinWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.StateChanged -= Window_StateChanged;

                this.WindowState = System.Windows.WindowState.Minimized;
            }
            finally
            {
                this.StateChanged += Window_StateChanged;

            }
        }

        /// <summary>
        /// Keeps the current height or width and resizes the other to match the video aspect ratio,
        /// off by one pixel. Example: an 800 x 450 window and a 640 x 480 video give 800/450 ≈
        /// 1.78, which is more than 640/480 ≈ 1.33, so Width becomes 450/480*640 - 1 = 599. A
        /// relatively taller window gets a new Height from its width, plus 1. Nothing changes until
        /// a video track with a positive size is known.
        /// </summary>
        private void AdjustVlcSize()
        {
            if (mVideoTrack != null && mVideoTrack.Height > 0 && mVideoTrack.Width > 0)
            {
                double height = this.ActualHeight;
                if (this.ActualWidth / height > mVideoTrack.Width * 1.0 / mVideoTrack.Height)
                {
                    this.Width = (height * 1.0 / mVideoTrack.Height) * mVideoTrack.Width - 1;
                }
                else
                {
                    this.Height = this.ActualWidth * 1.0 / mVideoTrack.Width * mVideoTrack.Height + 1;
                }
            }
        }

        void sliderTimeLine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                
            }
            finally
            {
                // Clearing the flag in finally lets position updates resume after every drag.
                mIsDrag = false;
            }
        }

        void sliderTimeLine_DragStarted(object sender, DragStartedEventArgs e)
        {
            mIsDrag = true;

        }

        void sliderTimeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            try
            {
                    // Only user drags seek here. Slider moves made by Events_PlayerPositionChanged
                    // or StopPlayMedia happen with mIsDrag false, so they never feed back into the
                    // player. Example: a duration of 600000 ms and a value of 0.25 show 00:02:30
                    // and set the position to 0.25.
                    if (mIsDrag)
                    {
                        tbPassedTime.Text = TimeSpan.FromMilliseconds(mMediaDuration * e.NewValue).ToString(@"hh\:mm\:ss");
                        vlcControl.Provider.Player.Position = (float)e.NewValue;
                    }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// A slider value of 0 mutes instead of setting volume 0. Any other value unmutes and sets
        /// that volume, from 1 to 100.
        /// </summary>
        void sliderVolumeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int val = (int)e.NewValue;
            if (val == 0)
            {
                vlcControl.Provider.Player.Mute = true;
                soundText.Text = "\xE645";
            }
            else
            {
                vlcControl.Provider.Player.Mute = false;
                soundText.Text = "\xE6A9";
                vlcControl.Provider.Player.Volume = val;
            }
        }

        public void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // mMedia is null when autoplay was off or after the media ended. In that case a
                // new media is created, opened and parsed synchronously on the UI thread before
                // the toggle.
                if (mMedia == null)
                {
                    mMedia = MediaPlayerHelper.CreateMedia(vlcControl.Provider.Factory, this.mFilePath);
                    this.mMedia.Events.DurationChanged -= Events_DurationChanged;
                    this.mMedia.Events.DurationChanged += Events_DurationChanged;
                    vlcControl.Provider.Player.Open(mMedia);
                    this.mMedia.Parse();
                }

                // When playing, this pauses and stops the logo spin. Otherwise it marks the window
                // as playing, restarts the idle timer (StopPlayMedia stops it) and resumes.
                if (mPlayFlg)
                {
                    vlcControl.Provider.Player.Pause();
                    mPlayFlg = false;
                    playText.Text = "\xE633";
                    mLogoRotation?.Stop();
                }
                else
                {
                    mPlayFlg = true;
                    playText.Text = "\xE93E";
                    if (!mTimer.Enabled)
                    {
                        // Detaching before attaching leaves exactly one Elapsed handler, whether
                        // or not StopPlayMedia removed it.
                        mTimer.Elapsed -= mTimer_Elapsed;
                        mTimer.Elapsed += mTimer_Elapsed;
                        mTimer.Start();
                    }
                    vlcControl.Provider.Player.Play();
                    mLogoRotation?.Begin();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        void btnSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detached so that moving the slider to 0 or back to the saved volume does not run
                // sliderVolumeLine_ValueChanged and change mute or volume a second time.
                this.sliderVolumeLine.ValueChanged -= sliderVolumeLine_ValueChanged;
                if (vlcControl.Provider.Player.Mute)
                {
                    vlcControl.Provider.Player.Mute = false;
                    vlcControl.Provider.Player.Volume = mMuteVol;
                    this.sliderVolumeLine.Value = mMuteVol;
                    soundText.Text = "\xE6A9";
                }
                else
                {

                    vlcControl.Provider.Player.Mute = true;
                    soundText.Text = "\xE645";
                    // Example: at volume 60, muting saves 60 and moves the slider to 0. Unmuting
                    // sets both the volume and the slider back to 60.
                    mMuteVol = vlcControl.Provider.Player.Volume;
                    this.sliderVolumeLine.Value = 0;
                }
            }
            finally
            {
                this.sliderVolumeLine.ValueChanged += sliderVolumeLine_ValueChanged;
            }
        }

        /// <summary>
        /// Runs once a second. While paused, both bars stay shown. While playing, each tick without
        /// mouse use increments a shared counter. On the third idle tick in a row, about three
        /// seconds, the counter resets, both bars collapse and the cursor is hidden if the pointer
        /// is over the window. Any mouse use resets the counter.
        /// </summary>
        void mTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (mPlayFlg == false)
                    {
                        this.gridTitle.Visibility = System.Windows.Visibility.Visible;
                        this.gridControl.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }
                    if (!MouseMonitorHelper.HaveUsedTo()) //如果鼠标没有使用
                    {
                        MouseMonitorHelper.CheckCount = MouseMonitorHelper.CheckCount + 1;
                        if (MouseMonitorHelper.CheckCount == 3)
                        {
                            MouseMonitorHelper.CheckCount = 0;
                            this.gridControl.Visibility = System.Windows.Visibility.Collapsed;
                            this.gridTitle.Visibility = System.Windows.Visibility.Collapsed;
                            if (this.IsMouseOver)
                            {
                                this.Cursor = Cursors.None;

                            }
                        }
                    }
                    else
                    {
                        MouseMonitorHelper.CheckCount = 0;
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Resets the UI to stopped. It restores the default unmuted volume, detaches and stops the
        /// idle timer, rewinds the slider and the passed-time label, and shows both bars. It also
        /// clears mPlayFlg, so the next play click takes the resume branch. The glyph changes only
        /// when a view model exists, which means the two-argument constructor was used.
        /// </summary>
        public void StopPlayMedia()
        {
            if (vlcControl != null && vlcControl.Provider != null && vlcControl.Provider.Player != null)
            {
                vlcControl.Provider.Player.Mute = false;
                vlcControl.Provider.Player.Volume = DEFAULT_VOL;
            }
            mTimer.Elapsed -= mTimer_Elapsed;
            mTimer.Stop();
            // mIsDrag is false here, so moving the slider back to 0 does not seek the player.
            this.sliderTimeLine.Value = 0;
            this.tbPassedTime.Text = TimeSpan.Zero.ToString(@"hh\:mm\:ss");
            this.gridTitle.Visibility = System.Windows.Visibility.Visible;
            this.gridControl.Visibility = System.Windows.Visibility.Visible;
            mPlayFlg = false;
            if (mMVPlayerVM != null)
            {
                playText.Text = "\xE633";
            }
            this.Cursor = Cursors.Arrow;
        }

        #endregion
        #region 窗体相关事件

        /// <summary>
        /// The UI is reset on the calling thread. Stopping the player and disposing the media and
        /// the control happen on a background task, so closing does not wait on the engine.
        /// </summary>
        void ClosingMethod()
        {
            try
            {
                this.StopPlayMedia();
                TaskEx.Run(() =>
                {
                    vlcControl.Provider.Player.Stop();
                    mMedia?.Dispose();
                    vlcControl.Dispose();

                });
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                // Creates the player. Any exception from this block is logged and the window
                // closes.
                InitVlcPlayer();

                // The slider's template part is looked up at Loaded priority, after the template
                // has been applied and PART_Track exists.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    var track = this.sliderTimeLine.Template.FindName("PART_Track", this.sliderTimeLine) as Track;
                    track.Thumb.MouseEnter += thumb_MouseEnter;
                }));
                this.lblTitle.Text = mTitle;
                // With a 1000 ms interval and three idle ticks, the bars hide after about three
                // seconds.
                mTimer.Elapsed += mTimer_Elapsed;
                mTimer.Interval = 1000.0;
                mTimer.Start();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                this.Close();
            }
        }

        /// <summary>
        /// When the pointer enters the thumb with the left button down and nothing has captured the
        /// mouse, this seeks to the slider's current value. Example: 0.5 of a 600000 ms media shows
        /// 00:05:00. ValueChanged is detached around the seek so it does not run again.
        /// </summary>
        void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                this.sliderTimeLine.ValueChanged -= sliderTimeLine_ValueChanged;
                double pos = this.sliderTimeLine.Value;
                tbPassedTime.Text = TimeSpan.FromMilliseconds(mMediaDuration * pos).ToString(@"hh\:mm\:ss");
                vlcControl.Provider.Player.Position = (float)pos;
                this.sliderTimeLine.ValueChanged += sliderTimeLine_ValueChanged;
            }
        }

        /// <summary>
        /// 窗口状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                // Detached while this handler sets WindowState itself, so its own change does not
                // re-enter it.
                this.StateChanged -= Window_StateChanged;

                // Any state change not made by the max or min buttons is forced back to maximized
                // or normal. The choice depends on whether the view model's image path equals the
                // fixed maximized-image resource.
                if (mMVPlayerVM.MaxWindowNormalImage == "/lanvoto.reader;component/Resources/Images/maximized.png")
                {
                    this.WindowState = System.Windows.WindowState.Maximized;//窗口最大化
                }
                else
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                }
            }
            finally
            {
                this.StateChanged += Window_StateChanged;

            }
        }


        /// <summary>
        /// 避免窗口偏移出屏幕外
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Clamps the window to the virtual screen, the box around all monitors, using
            // RestoreBounds, the window's normal-state rectangle. Example: with a 1920 x 1080
            // virtual screen at 0,0 and an 800-wide window whose right edge reaches 1950, Left
            // becomes 1920 - 800 = 1120.
            var devicesBounds = System.Windows.Forms.SystemInformation.VirtualScreen;
            Rect windowRestoreBounds = this.RestoreBounds;
            if (windowRestoreBounds.X <= devicesBounds.X)
                this.Left = devicesBounds.X;
            if (windowRestoreBounds.Y <= devicesBounds.Y)
                this.Top = devicesBounds.Y;
            if (windowRestoreBounds.Right >= devicesBounds.Right)
                this.Left = devicesBounds.Right - windowRestoreBounds.Width;
            if (windowRestoreBounds.Bottom >= devicesBounds.Bottom)
                this.Top = devicesBounds.Bottom - windowRestoreBounds.Height;
        }
        #endregion

        #region vlc事件

        /// <summary>
        /// Above 95, buffering counts as done: the cache text is cleared and hidden, and the total
        /// time shows again. From above 0 up to 95, the total time is hidden and the cache text
        /// shows the truncated value, so 42.7 shows as 42. At 0, nothing changes.
        /// </summary>
        void Events_PlayerBuffering(object sender, MediaPlayerBuffering e)
        {

            if (e.NewCache > 95)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (this.tbCache.Visibility == Visibility.Visible)
                    {
                        this.tbCache.Visibility = Visibility.Hidden;

                    }
                    if (this.tbSumTime.Visibility != Visibility.Visible)
                    {
                        this.tbSumTime.Visibility = Visibility.Visible;

                    }
                    this.tbCache.Text = "";
                }));
            }
            else if (e.NewCache > 0)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (this.tbCache.Visibility != Visibility.Visible)
                    {
                        this.tbCache.Visibility = Visibility.Visible;

                    }
                    if (this.tbSumTime.Visibility == Visibility.Visible)
                    {
                        this.tbSumTime.Visibility = Visibility.Hidden;

                    }
                    this.tbCache.Text = string.Format("缓冲%{0}", (int)e.NewCache);
                }));
            }
        }

        /// <summary>
        /// Errors are only logged with the file path. Playback state and UI stay as they are.
        /// </summary>
        void Events_PlayerEncounteredError(object sender, EventArgs e)
        {
            LogHelper.Instance.Error("文件[" + mFilePath + "]播放失败.");
        }

        void Events_PlayerOpening(object sender, EventArgs e)
        {
        }

        void Events_PlayerPlaying(object sender, EventArgs eventArgs)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));

        }

        void Events_PlayerStopped(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        /// <summary>
        /// Stop and Dispose run on a background task, and only then does the continuation post the
        /// UI cleanup. The logo stops, StopPlayMedia resets the controls, the video surface is
        /// hidden and EndOfPlay runs. mMedia is left null, so the next play click reopens the file.
        /// </summary>
        void Events_MediaEnded(object sender, EventArgs e)
        {
            TaskEx.Run(() =>
                       {
                           vlcControl.Provider.Player.Stop();
                           this.mMedia.Events.DurationChanged -= Events_DurationChanged;
                           mMedia.Dispose();

                           mMedia = null;
                       }).ContinueWith(preTask =>
                       {

                           this.Dispatcher.BeginInvoke(new Action(() =>
                           {
                               mLogoRotation?.Stop();
                               this.StopPlayMedia();
                               vlcControl.Visibility = Visibility.Hidden;
                               if (EndOfPlay != null)
                               {
                                   EndOfPlay();
                               }
                           }));
                       });
        }

        /// <summary>
        /// The first time tick reveals vlcControl, which XAML and Events_MediaEnded keep hidden.
        /// The label updates only when not dragging and below the known duration, so it stays
        /// unchanged while mMediaDuration is still 0.
        /// </summary>
        void Events_TimeChanged(object sender, MediaPlayerTimeChanged e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (vlcControl.Visibility != Visibility.Visible)
                {
                    vlcControl.Visibility = Visibility.Visible;
                }

                try
                {
                    if (!mIsDrag && e.NewTime < mMediaDuration)
                    {
                        tbPassedTime.Text = TimeSpan.FromMilliseconds((double)e.NewTime).ToString(@"hh\:mm\:ss");
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
            }));
        }

        /// <summary>
        /// NewPosition is a fraction from 0 to 1, matching the timeline slider's range. It is
        /// ignored while the thumb is being dragged.
        /// </summary>
        void Events_PlayerPositionChanged(object sender, MediaPlayerPositionChanged e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    if (!mIsDrag)
                    {
                        this.sliderTimeLine.Value = (double)e.NewPosition;
                    }

                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
            }));
        }

        void Events_StateChanged(object sender, MediaStateChange e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        /// <summary>
        /// Runs on the caller's thread. It stores the duration and picks the first video track for
        /// AdjustVlcSize, then updates the total-time label on the UI thread. Example: 5025000 ms
        /// shows 01:23:45.
        /// </summary>
        void Events_DurationChanged(object sender, MediaDurationChange e)
        {
            mMediaDuration = e.NewDuration;
            if (mMedia != null && mMedia.TracksInfoEx != null)
            {
                foreach (var track in mMedia.TracksInfoEx)
                {
                    if (track.TrackType == TrackType.Video)
                    {
                        mVideoTrack = track as VideoTrack;
                        break;
                    }
                }
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    this.tbSumTime.Text = TimeSpan.FromMilliseconds((double)e.NewDuration).ToString(@"hh\:mm\:ss");
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Error(ex);
                }
            }));
        }

        #endregion

        /// <summary>
        /// Attached in XAML to the glyph inside btnClose1, so pressing that glyph closes the window
        /// directly.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.btnClose_Click(sender, e);
        }

        private void maxText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.btnMaxWindow_Click(sender, e);
        }

        /// <summary>
        /// Play toggle for live streams. It uses Stop instead of Pause and runs player calls on
        /// background tasks, while flags and glyphs change on the UI thread through BeginInvoke.
        /// Exceptions are discarded.
        /// </summary>
        public void RtspPlay()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (mPlayFlg)
                    {
                        TaskEx.Run(() =>
                        {
                            this.vlcControl.Provider.Player?.Stop();
                        });
                        mPlayFlg = false;
                        playText.Text = "\xE633";
                        mLogoRotation?.Stop();
                    }
                    else
                    {
                        mPlayFlg = true;
                        playText.Text = "\xE93E";
                        if (!mTimer.Enabled)
                        {
                            mTimer.Elapsed -= mTimer_Elapsed;
                            mTimer.Elapsed += mTimer_Elapsed;
                            mTimer.Start();
                        }
                        TaskEx.Run(() =>
                        {
                            this.vlcControl.Provider.Player?.Play();
                        });
                        mLogoRotation?.Begin();
                    }
                }
                catch
                {
                }
            }));

        }

        /// <summary>
        /// CallerMemberName fills in the caller's name when none is given. VideoRotate passes the
        /// name explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
