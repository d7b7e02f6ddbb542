/*
 * Plays one media file or live stream in a window: a player built from a factory renders into a
 * hosted panel, while a separate overlay window holds the controls. The constructor stores the
 * path, title and view model and wires the overlay's handlers. Window_Loaded then creates the
 * player, shows the overlay and starts a one-second timer that hides idle controls. Window_Closing
 * stops playback, then tears down the overlay and then the player. Player and media events are
 * posted through Dispatcher.BeginInvoke before any control is touched. mPlayFlg tracks playing
 * versus paused, and mIsDrag stops position events from moving the timeline while the user drags
 * it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;
using SELMELIO.Data;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.OsInfo;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.View;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using Implementation;
using SdkConstants = SELMELIO.ZaldeNix.SdkConstants;

namespace lanvoto.reader.View
{
    /// <summary>
    ///     视频播放器窗口。
    ///     注： 界面查看
    /// </summary>
    public partial class VideoPlayer
    {
        /// <summary>
        /// Becomes the overlay's DataContext in InitOverlay. DeInitOverlay sets it to null, and
        /// Window_StateChanged reads one of its image paths.
        /// </summary>
        private MVPlayerViewModel mMVPlayerVM = null;
        /// <summary>
        /// 标题 文件名
        /// </summary>
        private string mTitle = string.Empty;
        /// <summary>
        ///     视频播放器实例
        /// </summary>
        private IVideoPlayer mPlayer;
        /// <summary>
        ///     播放定时器
        /// </summary>
        private Timer mTimer = new Timer();

        /// <summary> 是否开始播放了 播放放true </summary>
        public bool mPlayFlg { get; set; } = true;

        /// <summary>
        ///     拖动标志
        /// </summary>
        private volatile bool mIsDrag;

        /// <summary>
        ///     控制面板实例
        /// </summary>
        private VideoPlayerOverlay mPlayerOverlay;

        /// <summary>
        ///     播放路径
        /// </summary>
        private string mFilePath = string.Empty;

        /// <summary>
        ///     播放媒体实例
        /// </summary>
        private IMedia mMedia;

        /// <summary>
        ///     媒体的时长
        /// </summary>
        private long mMediaDuration;

        /// <summary>
        ///     视频轨道
        /// </summary>
        private VideoTrack mVideoTrack;

        /// <summary>
        ///     logo图片动画
        /// </summary>
        private Storyboard mLogoRotation;

        /// <summary>
        /// 100 is used as the initial volume slider value and the initial player volume, and
        /// StopPlayMedia restores it. It is also the first value restored by unmuting if nothing
        /// was saved before.
        /// </summary>
        private static readonly int DEFAULT_VOL = 100;
        //上一次的音量大小
        private int mMuteVol = DEFAULT_VOL;
        /// <summary>
        /// InitVlcPlayer creates this factory. btnPlay_Click uses it again to build a new media
        /// after the old one ended. DeInitPlayer disposes it after the player and media it
        /// produced.
        /// </summary>
        private IMediaPlayerFactory _playerFactory;
        /// <summary>
        ///     播放完成委托
        /// </summary>
        public Action EndOfPlay { get; set; }

        /// <summary>
        ///     是否静音
        /// </summary>
        public bool IsMute { get; set; }

        /// <summary>
        ///     构造函数：mediacenterview.cs -> ShowVideo()
        /// </summary>
        /// <param name="strFilePath">播放路径</param>
        public VideoPlayer(string strFilePath, string strTitle)
        {
            // This must run first, because PlayerLogo, gridroot, titleSpace, bottomSpace and the
            // RotateStoryboard resource used below all come from the XAML.
            InitializeComponent();

            // On this branch the logo is replaced with a different packed image from the
            // assembly's resources.
            if (SdkConstants.PROJECT_BRANCH_TYPE == ProjectBranchEnum.GD)
            {
                PlayerLogo.Source = new BitmapImage(new Uri("/lanvoto.reader;component/Resources/Images/PlayerLogo_gx.png", UriKind.Relative));
            }

            // The view model must exist before InitOverlay, which assigns it as the overlay's
            // DataContext.
            mMVPlayerVM = new MVPlayerViewModel();
            // The path is only stored here. It is opened when the window loads, through
            // InitVlcPlayer or later through btnPlay_Click.
            mFilePath = strFilePath;
            mTitle = strTitle;
            //初始化logo图片动画
            mLogoRotation = FindResource("RotateStoryboard") as Storyboard;

            //初始化播放控制面板
            InitOverlay();

        }

        public void RotatePlayer(double angle)
        {
            
        }

        /// <summary>
        ///     是否是直播
        /// </summary>
        public bool IsLivePlayer { get; set; }

        /// <summary>
        ///     初始化视频控制面板
        /// </summary>
        private void InitOverlay()
        {
            // The overlay is its own window, placed over gridroot. DeInitOverlay removes every
            // handler attached below, so any handler added here also needs a matching removal
            // there.
            mPlayerOverlay = new VideoPlayerOverlay();
            mPlayerOverlay.DataContext = mMVPlayerVM;
            mPlayerOverlay.PlacementTarget = gridroot;
            mPlayerOverlay.sliderVolumeLine.Value = DEFAULT_VOL;
            // Closing the overlay by its own means closes this player window through
            // btnClose_Click. The overlay's close is never cancelled.
            mPlayerOverlay.Closing += MPlayerOverlay_Closing;
            mPlayerOverlay.MouseMove += MPlayerOverlay_MouseMove;
            mPlayerOverlay.KeyDown += MPlayerOverlay_KeyDown;
            mPlayerOverlay.sliderVolumeLine.ValueChanged += sliderVolumeLine_ValueChanged;
            mPlayerOverlay.btnSound.Click += btnSound_Click;
            mPlayerOverlay.sliderTimeLine.ValueChanged += sliderTimeLine_ValueChanged;
            mPlayerOverlay.btnPlay.Click += btnPlay_Click;
            mPlayerOverlay.btnClose.Click += btnClose_Click;
            mPlayerOverlay.btnClose1.Click += btnClose_Click;
            mPlayerOverlay.btnMaxWindow.Click += btnMaxWindow_Click;
            mPlayerOverlay.btnMaxWindow1.Click += btnMaxWindow_Click;
            mPlayerOverlay.gridTitle.MouseLeftButtonDown += gridTitle_MouseLeftButtonDown;
            mPlayerOverlay.Closed += MPlayerOverlay_Closed;
            // The Slider's drag events are raised by the Thumb inside its template, so they are
            // caught as routed events through AddHandler. They toggle mIsDrag.
            mPlayerOverlay.sliderTimeLine.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(sliderTimeLine_DragStarted));
            mPlayerOverlay.sliderTimeLine.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(sliderTimeLine_DragCompleted));

            // On Windows versions older than 10, the spacer rows are shown. AdjustVlcSize
            // subtracts their heights, and mTimer_Elapsed does nothing on these versions, so the
            // controls never auto-hide there.
            if (OsExtensions.IsLessThan(Environment.OSVersion, OsVersion.Windows10))
            {
                titleSpace.Visibility = Visibility.Visible;
                bottomSpace.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// No recursion happens: DeInitOverlay detaches this handler before it calls the overlay's
        /// Close during this window's closing.
        /// </summary>
        private void MPlayerOverlay_Closing(object sender, CancelEventArgs e)
        {
            btnClose_Click(null, null);
        }

        /// <summary>
        ///     控制面板去初始化
        /// </summary>
        private void DeInitOverlay()
        {
            try
            {
                // The view model is dropped first. In Window_Closing, StopPlayMedia has already
                // run by this point, so its view model check still saw a non-null value.
                mMVPlayerVM = null;
                if (mPlayerOverlay != null)
                {
                    mPlayerOverlay.MouseMove -= MPlayerOverlay_MouseMove;
                    mPlayerOverlay.KeyDown -= MPlayerOverlay_KeyDown;
                    mPlayerOverlay.Closing -= MPlayerOverlay_Closing;
                    mPlayerOverlay.sliderVolumeLine.ValueChanged -= sliderVolumeLine_ValueChanged;
                    mPlayerOverlay.btnSound.Click -= btnSound_Click;
                    mPlayerOverlay.sliderTimeLine.ValueChanged -= sliderTimeLine_ValueChanged;
                    mPlayerOverlay.btnPlay.Click -= btnPlay_Click;
                    mPlayerOverlay.btnClose.Click -= btnClose_Click;
                    mPlayerOverlay.btnClose1.Click -= btnClose_Click;
                    mPlayerOverlay.btnMaxWindow.Click -= btnMaxWindow_Click;
                    mPlayerOverlay.btnMaxWindow1.Click -= btnMaxWindow_Click;
                    mPlayerOverlay.gridTitle.MouseLeftButtonDown -= gridTitle_MouseLeftButtonDown;
                    mPlayerOverlay.Closed -= MPlayerOverlay_Closed;
                    // Removing a newly constructed delegate works because delegate equality
                    // compares the target and the method, not the instance.
                    mPlayerOverlay.sliderTimeLine.RemoveHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(sliderTimeLine_DragStarted));
                    mPlayerOverlay.sliderTimeLine.RemoveHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(sliderTimeLine_DragCompleted));
                    // Owner and PlacementTarget are cleared before Close, so the closed overlay
                    // keeps no link back to this window.
                    mPlayerOverlay.Owner = null;
                    mPlayerOverlay.PlacementTarget = null;
                    mPlayerOverlay.Close();
                }
                // A null overlay is what the dispatched timer and buffering callbacks check, so
                // they skip any work posted after teardown.
                mPlayerOverlay = null;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so Window_Closing still goes on to
                // DeInitPlayer.
                LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        ///     初始化vlc播放器
        /// </summary>
        private void InitVlcPlayer()
        {
            // IsLivePlayer is read here during Window_Loaded, so it must be set after construction
            // but before the window loads.
            _playerFactory = IsLivePlayer
                ? MediaPlayerHelper.CreateFactory(MediaPlayerMode.Live)
                : MediaPlayerHelper.CreateFactory(MediaPlayerMode.File);
            mPlayer = _playerFactory.CreatePlayer<IVideoPlayer>();
            // The video is drawn into vlcPanel's native handle, not into a WPF element.
            mPlayer.WindowHandle = vlcPanel.Handle;
            mPlayer.Volume = DEFAULT_VOL;

            // Set up player events 
            mPlayer.Events.PlayerPositionChanged += Events_PlayerPositionChanged;
            // Each subscription here has a matching removal in DeInitPlayer. Keep the two lists
            // identical.
            mPlayer.Events.TimeChanged += Events_TimeChanged;
            mPlayer.Events.MediaEnded += Events_MediaEnded;
            mPlayer.Events.PlayerStopped += Events_PlayerStopped;
            mPlayer.Events.PlayerPlaying += Events_PlayerPlaying;
            mPlayer.Events.PlayerOpening += Events_PlayerOpening;
            mPlayer.Events.PlayerEncounteredError += Events_PlayerEncounteredError;
            mPlayer.Events.PlayerBuffering += Events_PlayerBuffering;
            // If mPlayFlg is false at load, no media is created and mMedia stays null. The first
            // btnPlay_Click then creates and opens it.
            if (mPlayFlg)
            {
                mMedia = MediaPlayerHelper.CreateMedia(_playerFactory, mFilePath);
                // Removing before adding ensures each handler is attached exactly once.
                mMedia.Events.DurationChanged -= Events_DurationChanged;
                mMedia.Events.StateChanged -= Events_StateChanged;
                mMedia.Events.DurationChanged += Events_DurationChanged;
                mMedia.Events.StateChanged += Events_StateChanged;

                // Open and Parse run on a background task. Play is then posted back to the UI
                // thread at Loaded priority. The ?. skips Play if DeInitPlayer has already cleared
                // the player because the window closed first.
                TaskEx.Run(() =>
                    {
                        mPlayer.Open(mMedia);
                        mMedia.Parse(true);
                        Dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                            new Action(() =>
                            {
                                mPlayer?.Play();
                            }));
                    });
            }
            else
            {
                // This sets the same play-button glyph that the pause and stop paths set.
                mPlayerOverlay.playText.Text = "\ue633";
            }

        }

        /// <summary>
        ///     播放器去初始化
        /// </summary>
        private void DeInitPlayer()
        {
            try
            {
                if (mPlayer != null)
                {
                    // Clean up player events 
                    mPlayer.Events.PlayerPositionChanged -= Events_PlayerPositionChanged;
                    mPlayer.Events.TimeChanged -= Events_TimeChanged;
                    mPlayer.Events.MediaEnded -= Events_MediaEnded;
                    mPlayer.Events.PlayerStopped -= Events_PlayerStopped;
                    mPlayer.Events.PlayerPlaying -= Events_PlayerPlaying;
                    mPlayer.Events.PlayerOpening -= Events_PlayerOpening;
                    mPlayer.Events.PlayerEncounteredError -= Events_PlayerEncounteredError;
                    mPlayer.Events.PlayerBuffering -= Events_PlayerBuffering;
                    // The player is disposed before the media and the factory that created them.
                    mPlayer.Dispose();
                }
                mMedia?.Dispose();
                _playerFactory?.Dispose();
                // The fields are cleared even after a successful dispose. The posted Play in
                // InitVlcPlayer then finds no player, and the factory is not reused.
                mPlayer = null;
                mMedia = null;
                _playerFactory = null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }

        /// <summary>
        ///     视频控制界面退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MPlayerOverlay_Closed(object sender, EventArgs e)
        {
            try
            {
                // The handler is detached first so it runs at most once. During this window's own
                // closing, DeInitOverlay has already removed it, so this path only runs when the
                // overlay closes by other means.
                mPlayerOverlay.Closed -= MPlayerOverlay_Closed;
                Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }


        /// <summary>
        ///     鼠标移动时小窗处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MPlayerOverlay_MouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse movement over the overlay shows the control and title grids again and
            // gives back the arrow cursor, which the timer may have set to None.
            if (mPlayerOverlay != null)
            {
                if (mPlayerOverlay.gridControl.Visibility != Visibility.Visible)
                {
                    mPlayerOverlay.gridControl.Visibility = Visibility.Visible;
                }
                if (mPlayerOverlay.gridTitle.Visibility != Visibility.Visible)
                {
                    mPlayerOverlay.gridTitle.Visibility = Visibility.Visible;
                }
            }
            Mouse.OverrideCursor = Cursors.Arrow;
        }
        private void MPlayerOverlay_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape only leaves the maximized state. btnMaxWindow_Click does not read its
            // arguments, so passing null is harmless.
            if (e.Key == Key.Escape && this.WindowState == System.Windows.WindowState.Maximized)
            {
                btnMaxWindow_Click(sender, null);
            }
        }

        /// <summary>
        ///     点击关闭按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Close raises Window_Closing, where the player, overlay and timer are cleaned up.
                Close();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        ///     标题头部  双击最大化 拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles maximize. A single press drags the window, and DragMove is
            // only called while the left button is down, which is when it is allowed.
            if (e.ClickCount == 2)
            {
                btnMaxWindow_Click(sender, e);
            }
            else
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                    DragMove();
            }
        }

        /// <summary>
        ///     最大化按钮-最大化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaxWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Window_StateChanged is detached so it does not react to the state change made
                // here. The finally block reattaches it even if something throws.
                StateChanged -= Window_StateChanged;
                if (WindowState != WindowState.Maximized)
                {
                    WindowState = WindowState.Maximized;
                    mPlayerOverlay.maxText.Text = "\ue62b";
                    mPlayerOverlay.maxText1.Text = "\ue62b";
                }
                else
                {
                    WindowState = WindowState.Normal;

                    // The window is resized to the video's aspect ratio only when restoring to
                    // normal. The maximized size is left alone.
                    AdjustVlcSize();

                    mPlayerOverlay.maxText.Text = "\ue60f";
                    mPlayerOverlay.maxText1.Text = "\ue60f";
                }
            }
            finally
            {
                StateChanged += Window_StateChanged;
            }
        }

        /// <summary>
        /// 恢复大小时自动调整恢复后的窗口大小
        /// </summary>
        private void AdjustVlcSize()
        {
            // Sizing is skipped until DurationChanged has found a video track with nonzero sides,
            // which also avoids dividing by zero. Example: 1920x1080 video, ActualWidth 1000 and
            // video area 500 gives 2.0 > 1.778, so Width becomes 500/1080*1920-1 ≈ 887.9. With
            // width 800 and area 600, Height becomes 800/1920*1080 = 450, plus both spacers, plus
            // 1.
            if (mVideoTrack != null && mVideoTrack.Height != 0 && mVideoTrack.Width != 0)
            {
                var currentH = ActualHeight - titleSpace.ActualHeight - bottomSpace.ActualHeight;
                if (ActualWidth / currentH > 1.0 * mVideoTrack.Width / mVideoTrack.Height)
                {
                    Width = 1.0 * currentH / mVideoTrack.Height * mVideoTrack.Width - 1.0;
                }
                else
                {
                    Height = 1.0 * ActualWidth / mVideoTrack.Width * mVideoTrack.Height + titleSpace.ActualHeight +
                             bottomSpace.ActualHeight + 1.0;
                }
            }
        }

        /// <summary>
        ///     拖动时间轴滑块时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderTimeLine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
            }
            finally
            {
                // Clearing the flag in a finally block lets TimeChanged and PositionChanged drive
                // the time text and slider again after any drag.
                mIsDrag = false;
            }
        }

        private void sliderTimeLine_DragStarted(object sender, DragStartedEventArgs e)
        {
            // While this is true, player events stop writing the slider and time text, so they
            // don't fight the user's drag.
            mIsDrag = true;
        }

        /// <summary>
        ///     时间轴值改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderTimeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Only drag-driven changes seek. Slider values set by Events_PlayerPositionChanged
                // arrive with mIsDrag false, so they cause no seek loop. The value is treated as a
                // fraction of the duration: 120000 ms at 0.25 shows 30000 ms as 00:00:30 and sets
                // Position to 0.25.
                if (mIsDrag)
                {
                    mPlayerOverlay.tbPassedTime.Text =
                        TimeSpan.FromMilliseconds(mMediaDuration*e.NewValue).ToString(@"hh\:mm\:ss");
                    mPlayer.Position = (float) e.NewValue;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        ///     音量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderVolumeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (mPlayer != null)
            {
                // The value is truncated to an int. Zero mutes but leaves the player's Volume as
                // it was; any other value unmutes and applies it.
                var v = (int) e.NewValue;

                if (v == 0)
                {
                    mPlayer.Mute = true;
                    mPlayerOverlay.soundText.Text = "\ue645";
                }
                else
                {
                    mPlayer.Mute = false;
                    mPlayerOverlay.soundText.Text = "\ue6a9";
                    mPlayer.Volume = v;
                }
            }
        }

        /// <summary>
        ///     点击播放/暂停按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // mMedia is null after Events_MediaEnded disposed it, or when the window loaded
                // with mPlayFlg false. Here it is opened on the UI thread, and _playerFactory must
                // already exist, which means the window has loaded.
                if (mMedia == null)
                {
                    mMedia = MediaPlayerHelper.CreateMedia(_playerFactory, mFilePath);
                    mMedia.Events.DurationChanged -= Events_DurationChanged;
                    mMedia.Events.StateChanged -= Events_StateChanged;
                    mMedia.Events.DurationChanged += Events_DurationChanged;
                    mMedia.Events.StateChanged += Events_StateChanged;
                    mPlayer.Open(mMedia);
                    mMedia.Parse(true);
                }

                // mPlayFlg true means playing, so the click pauses. False means paused or stopped,
                // so the click plays.
                if (mPlayFlg)
                {
                    mPlayer.Pause();
                    mPlayFlg = false;
                    mPlayerOverlay.playText.Text = "\ue633";
// ReSharper disable PossibleNullReferenceException
                    mLogoRotation?.Stop();
// ReSharper restore PossibleNullReferenceException
                }
                else
                {
                    mPlayFlg = true;
                    mPlayerOverlay.playText.Text = "\ue93e";
                    // StopPlayMedia detaches the Elapsed handler and stops the timer, so the timer
                    // is restarted here. Removing before adding keeps a single subscription.
                    if (!mTimer.Enabled)
                    {
                        mTimer.Elapsed -= mTimer_Elapsed;
                        mTimer.Elapsed += mTimer_Elapsed;
                        mTimer.Start();
                    }
                    mPlayer.Play();
// ReSharper disable PossibleNullReferenceException
                    mLogoRotation?.Begin();
// ReSharper restore PossibleNullReferenceException
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        /// This works like btnPlay_Click, but it stops instead of pausing and never recreates the
        /// media. Its UI work is posted through the Dispatcher. The hidden vlcHost is shown again
        /// by Events_TimeChanged once time advances.
        /// </summary>
        public void RtspPlay()
        {
            try
            {
                if (mPlayFlg)
                {
                    mPlayer.Stop();
                    mPlayFlg = false;
                    mPlayerOverlay.playText.Text = "\ue633";
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        mLogoRotation?.Stop();
                        vlcHost.Visibility = Visibility.Hidden;
                    }));
                }
                else
                {
                    mPlayFlg = true;
                    mPlayerOverlay.playText.Text = "\ue93e";
                    if (!mTimer.Enabled)
                    {
                        mTimer.Elapsed -= mTimer_Elapsed;
                        mTimer.Elapsed += mTimer_Elapsed;
                        mTimer.Start();
                    }
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        mPlayer.Play();
                        mLogoRotation?.Begin();
                    }));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        ///     静音,非静音按钮点击触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The slider handler is detached while the slider is set from here, so
                // sliderVolumeLine_ValueChanged does not act on these values. The finally block
                // reattaches it.
                mPlayerOverlay.sliderVolumeLine.ValueChanged -= sliderVolumeLine_ValueChanged;

                if (mPlayer.Mute)
                {
                    mPlayer.Mute = false;
                    mPlayer.Volume = mMuteVol;
                    mPlayerOverlay.sliderVolumeLine.Value = mMuteVol;
                    mPlayerOverlay.soundText.Text = "\ue6a9";
                }
                else
                {
                    mPlayer.Mute = true;
                    mPlayerOverlay.soundText.Text = "\ue645";
                    // The volume is saved before the slider drops to 0. Example: volume 60, then
                    // mute shows slider 0, then unmute restores volume and slider to 60.
                    mMuteVol = mPlayer.Volume;
                    mPlayerOverlay.sliderVolumeLine.Value = 0;
                }
            }
            finally
            {
                mPlayerOverlay.sliderVolumeLine.ValueChanged += sliderVolumeLine_ValueChanged;
            }
        }

        /// <summary>
        ///     定时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed off the UI thread, so all control work is posted
            // to the Dispatcher. The tick is 1000 ms. On versions before Windows 10 the method
            // returns at once.
            try
            {
                if (OsExtensions.IsLessThan(Environment.OSVersion, OsVersion.Windows10))
                {
                    return;
                }

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mPlayerOverlay == null) return;
                    // CheckCount is state on MouseMonitorHelper, not on this window. It counts
                    // ticks without mouse use, and on the third one (about three seconds) both
                    // grids collapse. The cursor is hidden only if the mouse is over the overlay.
                    if (!MouseMonitorHelper.HaveUsedTo())
                    {
                        MouseMonitorHelper.CheckCount++;
                        if (MouseMonitorHelper.CheckCount == 3)
                        {
                            MouseMonitorHelper.CheckCount = 0;

                            mPlayerOverlay.gridControl.Visibility = Visibility.Collapsed;
                            mPlayerOverlay.gridTitle.Visibility = Visibility.Collapsed;

                            if (mPlayerOverlay.IsMouseOver)
                            {
                                Mouse.OverrideCursor = Cursors.None;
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
        /// This restores unmuted default volume, stops and unhooks the timer, stops the player, and
        /// resets the timeline. Setting mPlayFlg to false makes the next btnPlay_Click play.
        /// Window_Closing and Events_MediaEnded both call it.
        /// </summary>
        public void StopPlayMedia()
        {
            if (mPlayer != null)
            {
                mPlayer.Mute = false;
                mPlayer.Volume = DEFAULT_VOL;
            }
            mTimer.Elapsed -= mTimer_Elapsed;
            mTimer.Stop();
            mPlayer?.Stop();

            if (mPlayerOverlay != null)
            {
                // Setting the value raises ValueChanged, but mIsDrag is false here, so it does not
                // seek.
                mPlayerOverlay.sliderTimeLine.Value = 0;
                mPlayerOverlay.tbPassedTime.Text = TimeSpan.Zero.ToString(@"hh\:mm\:ss");
                mPlayerOverlay.gridTitle.Visibility = System.Windows.Visibility.Visible;
                mPlayerOverlay.gridControl.Visibility = System.Windows.Visibility.Visible;
            }
            mPlayFlg = false;
            if (mMVPlayerVM != null)
            {
                mPlayerOverlay.playText.Text = "\ue633";
            }
            // The arrow cursor is restored because the timer may have hidden it.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        ///     点击窗口关闭“x"按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Order matters. Stop first, while both the player and overlay exist, then remove
                // the overlay, then dispose the player. Clearing OverrideCursor afterwards hands
                // cursor choice back to the elements.
                StopPlayMedia();
                DeInitOverlay();
                DeInitPlayer();

                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        /// <summary>
        ///     窗口加载时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The player is created on load rather than in the constructor, so IsLivePlayer
                // and mPlayFlg set after construction take effect.
                InitVlcPlayer();

                // SetMute uses both mPlayer and the overlay, so it can only run after
                // InitVlcPlayer.
                if (IsMute) 
                {
                    SetMute();
                }

                mPlayerOverlay.Show();
                // The template part is looked up at Loaded priority, after Show has applied the
                // slider template. Activate gives the overlay focus so its KeyDown can catch
                // Escape.
                mPlayerOverlay.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, 
                    new Action(() =>
                {
                    var thumb = mPlayerOverlay.sliderTimeLine.Template.FindName("PART_Track", 
                        mPlayerOverlay.sliderTimeLine) as Track;
                    thumb.Thumb.MouseEnter += thumb_MouseEnter;
                    mPlayerOverlay.Activate();
                }));
                mPlayerOverlay.lblTitle.Text = mTitle;
                // The one-second timer drives mTimer_Elapsed's idle check.
                mTimer.Elapsed += mTimer_Elapsed;
                mTimer.Interval = 1000;
                mTimer.Start();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
                // Any load failure is logged and closes the window, which still runs
                // Window_Closing's cleanup.
                Close();
            }
        }

        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            //处理点击进度条上的缩略按钮并移动到进度条某一点时，影片并不会跳转到这一点的BUG
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                mPlayerOverlay.sliderTimeLine.ValueChanged -= sliderTimeLine_ValueChanged;
                var value = mPlayerOverlay.sliderTimeLine.Value;
                mPlayerOverlay.tbPassedTime.Text =
                    TimeSpan.FromMilliseconds(mMediaDuration * value).ToString(@"hh\:mm\:ss");
                mPlayer.Position = (float)value;
                mPlayerOverlay.sliderTimeLine.ValueChanged += sliderTimeLine_ValueChanged;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 窗口的状态发生变化时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                // The handler detaches itself because its own WindowState assignment would raise
                // StateChanged again. The target state is chosen by comparing the view model's
                // image path, not by the state the window just entered.
                StateChanged -= Window_StateChanged;
                if (mMVPlayerVM.MaxWindowNormalImage == "/lanvoto.reader;component/Resources/Images/maximized.png") // 窗口还原正常显示状态
                {
                    WindowState = WindowState.Maximized;
                    mPlayerOverlay.maxText.Text = "\ue62b";
                    mPlayerOverlay.maxText1.Text = "\ue62b";
                }
                else
                {
                    WindowState = WindowState.Normal;
                    mPlayerOverlay.maxText.Text = "\ue60f";
                    mPlayerOverlay.maxText1.Text = "\ue60f";
                }
            }
            finally
            {
                StateChanged += Window_StateChanged;
            }
        }

        /// <summary>
        ///     禁止窗口平铺或超出边界
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // The window is kept inside the virtual screen (all monitors) using its normal-state
            // bounds. Example: screen 0..1920, X 1500, width 600 gives Right 2100, so Left becomes
            // 1320. The right and bottom checks run last, so they win when the window is larger
            // than the screen.
            var screenRect = System.Windows.Forms.SystemInformation.VirtualScreen;
            var wRect = RestoreBounds;

            if (wRect.X <= screenRect.X)
            {
                Left = screenRect.X;
            }
            if (wRect.Y <= screenRect.Y)
            {
                Top = screenRect.Y;
            }
            if (wRect.Right >= screenRect.Right)
            {
                Left = screenRect.Right - wRect.Width;
            }
            if (wRect.Bottom >= screenRect.Bottom)
            {
                Top = screenRect.Bottom - wRect.Height;
            }
        }

        private void Events_PlayerBuffering(object sender, MediaPlayerBuffering e)
        {
            // Above 95 the cache text is hidden and the total time is shown. From just above 0 up
            // to 95 the cache text replaces it; 42.7 shows as 缓冲%42. Exactly 0 changes nothing.
            if (e.NewCache > 95f)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mPlayerOverlay == null) return;
                    if (mPlayerOverlay.tbCache.Visibility == Visibility.Visible)
                    {
                        mPlayerOverlay.tbCache.Visibility = Visibility.Hidden;
                    }
                    if (mPlayerOverlay.tbSumTime.Visibility != Visibility.Visible)
                    {
                        mPlayerOverlay.tbSumTime.Visibility = Visibility.Visible;
                    }
                    mPlayerOverlay.tbCache.Text = "";
                }));
            }
            else if (e.NewCache > 0f)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (mPlayerOverlay == null) return;
                    if (mPlayerOverlay.tbCache.Visibility != Visibility.Visible)
                    {
                        mPlayerOverlay.tbCache.Visibility = Visibility.Visible;
                    }
                    if (mPlayerOverlay.tbSumTime.Visibility == Visibility.Visible)
                    {
                        mPlayerOverlay.tbSumTime.Visibility = Visibility.Hidden;
                    }
                    mPlayerOverlay.tbCache.Text = $"缓冲%{(int)e.NewCache}";
                }));
            }
        }

        private void Events_PlayerEncounteredError(object sender, EventArgs e)
        {
            // Errors are only logged with the path. Playback state and the UI are left unchanged.
            LogHelper.Instance.Error("文件[" + mFilePath + "]播放失败.");
        }

        private void Events_PlayerOpening(object sender, EventArgs e)
        {
        }

        private void Events_PlayerPlaying(object sender, EventArgs eventArgs)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {

            }));
        }
        
        private void Events_PlayerStopped(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {

            }));
        }

        private void Events_MediaEnded(object sender, EventArgs e)
        {
            // On the UI thread the ended media is unhooked, disposed and cleared, so the next
            // btnPlay_Click builds a fresh one. StopPlayMedia resets the UI and mPlayFlg.
            // EndOfPlay is invoked last, after this cleanup.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMedia != null)
                {
                    mMedia.Events.DurationChanged -= Events_DurationChanged;
                    mMedia.Events.StateChanged -= Events_StateChanged;
                    mMedia.Dispose();
                }
                mMedia = null;
// ReSharper disable PossibleNullReferenceException
                mLogoRotation?.Stop();
// ReSharper restore PossibleNullReferenceException
                StopPlayMedia();
                vlcHost.Visibility = Visibility.Hidden;

                EndOfPlay?.Invoke();
            }));
        }

        private void Events_TimeChanged(object sender, MediaPlayerTimeChanged e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The video host is made visible whenever time advances. This undoes the
                    // hiding done on stop and at media end.
                    if (vlcHost.Visibility != Visibility.Visible)
                    {
                        vlcHost.Visibility = Visibility.Visible;
                    }
                    try
                    {
                        // The text is not updated while dragging, or when the time is not below
                        // the duration. That includes any time while mMediaDuration is still 0.
                        if (mPlayerOverlay != null && !mIsDrag && e.NewTime < mMediaDuration)
                        {
                            mPlayerOverlay.tbPassedTime.Text =
                                TimeSpan.FromMilliseconds(e.NewTime).ToString(@"hh\:mm\:ss");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                }));
        }

        private void Events_PlayerPositionChanged(object sender, MediaPlayerPositionChanged e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    try
                    {
                        if (mPlayerOverlay != null && !mIsDrag)
                        {
                            // Setting the slider raises ValueChanged. Because mIsDrag is false
                            // here, that does not seek back.
                            mPlayerOverlay.sliderTimeLine.Value = e.NewPosition;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                }));
        }

        private void Events_StateChanged(object sender, MediaStateChange e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
            }));
        }

        private void Events_DurationChanged(object sender, MediaDurationChange e)
        {
            // This part runs on the thread raising the event, not on the Dispatcher. It sets the
            // duration and video track that the UI thread reads later. The first video track wins,
            // and the as cast leaves null if that track is not a VideoTrack.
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
            Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (mPlayerOverlay != null)
                        {
                            mPlayerOverlay.tbSumTime.Text =
                                TimeSpan.FromMilliseconds(e.NewDuration).ToString(@"hh\:mm\:ss");
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                }));
        }

        

        /// <summary>
        /// This mirrors the mute branch of btnSound_Click but keeps the slider handler attached, so
        /// setting 0 also runs sliderVolumeLine_ValueChanged, which sets Mute again. It requires
        /// the player and overlay, so call it only after the window has loaded.
        /// </summary>
        public void SetMute()
        {
            mPlayer.Mute = true;
            mPlayerOverlay.soundText.Text = "\ue645";
            mMuteVol = mPlayer.Volume;
            mPlayerOverlay.sliderVolumeLine.Value = 0;
        }
    }
}
