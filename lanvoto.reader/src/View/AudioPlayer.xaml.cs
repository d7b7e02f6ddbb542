/*
 * Plays one audio file in a small window, with a seek slider, a volume slider, a mute button and
 * buttons for play/pause and close. The constructor creates the player and subscribes to its
 * events, Window_Loaded opens the media and starts playback on a background task, and
 * btnPlay_Click creates the media on demand if none exists yet. Player events arrive through
 * handlers that marshal every UI update onto the Dispatcher, and they share mIsDrag,
 * mMediaDuration and mPlayFlg with the slider and button handlers. While the file plays, the
 * elapsed whole second is matched against a map from seconds to page indexes to drive
 * TurnPageCallBack. When the media ends, or the window closes, playback is stopped and the player
 * and media are released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Declarations;
using Declarations.Events;
using Declarations.Media;
using Declarations.Players;
using SELMELIO.Logs;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.ViewModel;
using SELMELIO.Threading;
using lanvoto.utility.View;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace lanvoto.reader.View
{
    /// <summary>
    /// AudioPlayer.xaml 的交互逻辑
    /// </summary>
    public partial class AudioPlayer : SDKBaseWindow
    {
        private readonly static int DEFAULT_VOL = 100;
        public string mFilePath = string.Empty;
        private MVPlayerViewModel mMVPalyerVM;
        private string mTitle = string.Empty;

        /// <summary>
        /// Holds the volume to restore when un-muting through btnSound_Click; it is captured when
        /// the button mutes, and it is not updated when the slider drags to zero.
        /// </summary>
        private int mMuteVol = DEFAULT_VOL;
        private IAudioPlayer mPlayer = null;
        /// <summary>
        /// Volatile because the slider drag handlers write it, while TimeChanged and
        /// PositionChanged read it before or inside their dispatcher callbacks.
        /// </summary>
        private volatile bool mIsDrag;
        private IMedia mMedia;
        /// <summary>
        /// Media length in milliseconds, set by Events_DurationChanged; it stays 0 until that event
        /// arrives.
        /// </summary>
        private long mMediaDuration;
        /// <summary>
        /// True means playback should run. Window_Loaded reads it to decide whether to auto-start,
        /// and btnPlay_Click flips it to choose between Pause and Play.
        /// </summary>
        public bool mPlayFlg { get; set; } = true;
        /// <summary>
        /// Maps an elapsed whole second to a page index for TurnPageCallBack; SortedDictionary
        /// keeps the keys in ascending order while it is scanned.
        /// </summary>
        private SortedDictionary<int, int> mdicTurnPageIndex = new SortedDictionary<int, int>();
        /// <summary>
        /// 资源文件地址
        /// </summary>
        public string DataFolderPath {
            get;
            set;
        }

        /// <summary>
        /// 翻页回调方法
        /// </summary>
        public TurnPage TurnPageCallBack { get; set; }
        public AudioPlayer(string strFilePath, string strTitle, SortedDictionary<int, int> dicTurnPageIndex)
        {
            InitializeComponent();
            // Registers ClosingMethod with the base window's ExcuteMethodOnClosing property so
            // that playback is stopped and released through it.
            this.ExcuteMethodOnClosing = ClosingMethod;
            this.mMVPalyerVM = new MVPlayerViewModel();
            this.DataContext = this.mMVPalyerVM;
            this.mFilePath = strFilePath;
            this.mTitle = strTitle;
            if (dicTurnPageIndex != null)
            {
                // A null map keeps the empty default, so Events_TimeChanged can check Count
                // without a null test.
                mdicTurnPageIndex = dicTurnPageIndex;
            }
            // mPlayer is still null here, so if sliderVolumeLine_ValueChanged is raised, its null
            // check leaves the player alone; InitVlcPlayer sets the player's own volume to
            // DEFAULT_VOL.
            this.sliderVolumeLine.Value = DEFAULT_VOL;
            this.InitVlcPlayer();
        }

        private void thumb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Handles pressing down on the track and sliding onto the thumb without capture, when
            // DragStarted is not raised; the slider's current value is applied as a seek.
            if (e.LeftButton == MouseButtonState.Pressed && e.MouseDevice.Captured == null)
            {
                // Detached during the seek so that sliderTimeLine_ValueChanged cannot re-enter it;
                // it is reattached right after.
                sliderTimeLine.ValueChanged -= this.sliderTimeLine_ValueChanged;
                var tmpPlayValue = sliderTimeLine.Value;
                // The slider value is a fraction of the duration: with 200000 ms and 0.25, this
                // shows 50000 ms as 00:00:50.
                tbPassedTime.Text = TimeSpan.FromMilliseconds(mMediaDuration * tmpPlayValue).ToString(@"hh\:mm\:ss");
                this.mPlayer.Position = (float)tmpPlayValue;
                sliderTimeLine.ValueChanged += this.sliderTimeLine_ValueChanged;
            }
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.lblTitle.Text = this.mTitle;
            // PART_Track exists only once the template is applied, which is why the thumb hook is
            // attached on Loaded and not in the constructor.
            Track sliderTrack = this.sliderTimeLine.Template.FindName("PART_Track", this.sliderTimeLine) as Track;
            sliderTrack.Thumb.MouseEnter += thumb_MouseEnter;
            if (this.mPlayFlg)
            {
                var tmpMedia = SELMELIO.SelvaRa.Common.MediaPlayerHelper.CreateMedia(SELMELIO.SelvaRa.Common.MediaPlayerHelper.PlayerFactory, this.mFilePath);
                this.mMedia = tmpMedia;
                // Removing each handler before adding it keeps one subscription, even if the same
                // media object got handlers before.
                tmpMedia.Events.DurationChanged -= Events_DurationChanged;
                tmpMedia.Events.StateChanged -= Events_StateChanged;
                tmpMedia.Events.DurationChanged += Events_DurationChanged;
                tmpMedia.Events.StateChanged += Events_StateChanged;
                // The player reference is copied into a local so that the background task uses the
                // instance that exists at load time, even if mPlayer is later set to null by
                // DeInitPlayer.
                var tmpPlayer = this.mPlayer;
                TaskEx.Run(() =>
                {
                    try
                    {
                        // Opening and parsing run off the UI thread; exceptions there are only
                        // logged, so the window stays open without playback.
                        tmpPlayer.Open(tmpMedia);
                        tmpMedia.Parse(true);
                        tmpPlayer.Stop();
                        tmpPlayer.Play();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Instance.Error(ex);
                    }
                });
               
            }
            else
            {
                // When auto-play is off, no media is created; btnPlay_Click creates it on the
                // first press.
                this.playText.Text = "\ue633";
            }
        }

        private void InitVlcPlayer()
        {
            // Events are subscribed once per player instance; DeInitPlayer removes the same set
            // before disposing it.
            this.mPlayer = SELMELIO.SelvaRa.Common.MediaPlayerHelper.PlayerFactory.CreatePlayer<IAudioPlayer>();
            this.mPlayer.Volume = DEFAULT_VOL;
            this.mPlayer.Events.PlayerPositionChanged += Events_PlayerPositionChanged;
            this.mPlayer.Events.TimeChanged += Events_TimeChanged;
            this.mPlayer.Events.MediaEnded += Events_MediaEnded;
            this.mPlayer.Events.PlayerStopped += Events_PlayerStopped;
            this.mPlayer.Events.PlayerPlaying += Events_PlayerPlaying;
            this.mPlayer.Events.PlayerOpening += Events_PlayerOpening;
            this.mPlayer.Events.PlayerBuffering += Events_PlayerBuffering;
            this.mPlayer.Events.PlayerEncounteredError += Events_PlayerEncounteredError;
        }

        private void DeInitPlayer()
        {
            try
            {
                //事件反注册，防止内存泄漏
                if (this.mPlayer != null)
                {
                    this.mPlayer.Events.PlayerPositionChanged -=
                        Events_PlayerPositionChanged;
                    this.mPlayer.Events.TimeChanged -= Events_TimeChanged;
                    this.mPlayer.Events.MediaEnded -= Events_MediaEnded;
                    this.mPlayer.Events.PlayerStopped -= Events_PlayerStopped;
                    mPlayer.Events.PlayerPlaying -= Events_PlayerPlaying;
                    this.mPlayer.Events.PlayerOpening -= Events_PlayerOpening;
                    this.mPlayer.Events.PlayerBuffering -= Events_PlayerBuffering;
                    this.mPlayer.Events.PlayerEncounteredError -=
                        Events_PlayerEncounteredError;
                    // The player is disposed after its handlers are removed, so no event reaches
                    // this window afterwards.
                    this.mPlayer.Dispose();
                }
                this.mMedia?.Dispose();
                // Both references are set to null even when disposal of the media throws before
                // these lines, because the catch only logs.
                this.mPlayer = null;
                this.mMedia = null;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex);
            }
        }


        private void btnClose_Click(object sender, RoutedEventArgs e)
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

      

       
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void ClosingMethod()
        {
            try
            {
                StopPlayMedia();
                DeInitPlayer();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void gridTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Clamps the window inside the whole virtual desktop, using RestoreBounds for the
            // window rectangle.
            var primaryScreenSize = System.Windows.Forms.SystemInformation.VirtualScreen;
            var currentWindowsSize = RestoreBounds;
            if (currentWindowsSize.X <= primaryScreenSize.X)
            {
                Left = primaryScreenSize.X;
            }
            if (currentWindowsSize.Y <= primaryScreenSize.Y)
            {
                Top = primaryScreenSize.Y;
            }
            // The right and bottom checks run after the left and top ones and win when both apply.
            // With a desktop from 0 to 1920 and an 800-wide window at X=1500, Right is 2300, so
            // Left becomes 1120.
            if (currentWindowsSize.Right >= primaryScreenSize.Right)
            {
                Left = primaryScreenSize.Right - currentWindowsSize.Width;
            }
            if (currentWindowsSize.Bottom >= primaryScreenSize.Bottom)
            {
                Top = primaryScreenSize.Bottom - currentWindowsSize.Height;
            }
        }

        public void StopPlayMedia()
        {
            if (this.mPlayer != null)
            {
                // Mute is cleared and the volume reset on the player only; sliderVolumeLine keeps
                // its position.
                this.mPlayer.Mute = false;
                this.mPlayer.Volume = DEFAULT_VOL;
            }
           
            // The time slider is zeroed both before and after Stop.
            sliderTimeLine.Value = 0;
            this.mPlayer?.Stop();
            sliderTimeLine.Value = 0;
            this.tbPassedTime.Text = TimeSpan.Zero.ToString(@"hh\:mm\:ss");
            // Clearing the flag makes the next btnPlay_Click call Play instead of Pause.
            mPlayFlg = false;
            mMVPalyerVM.PalyNormalImage = @"/lanvoto.reader;component/Resources/Images/play.png";
            mMVPalyerVM.PalyHoverImage = @"/lanvoto.reader;component/Resources/Images/play_hover.png";
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The media is null before the first play when auto-play was off, and after
                // Events_MediaEnded disposes it; here it is opened synchronously on the UI thread.
                if (this.mMedia == null)
                {
                    var tmpMedia = SELMELIO.SelvaRa.Common.MediaPlayerHelper.CreateMedia(SELMELIO.SelvaRa.Common.MediaPlayerHelper.PlayerFactory, this.mFilePath);
                    this.mMedia = tmpMedia;
                    tmpMedia.Events.DurationChanged -= Events_DurationChanged;
                    tmpMedia.Events.StateChanged -= Events_StateChanged;
                    tmpMedia.Events.DurationChanged += Events_DurationChanged;
                    tmpMedia.Events.StateChanged += Events_StateChanged;
                    this.mPlayer.Open(tmpMedia);
                    tmpMedia.Parse(true);
                }
                // Toggles on mPlayFlg rather than on the player's state, so the flag must stay in
                // step with the calls made to the player.
                if (this.mPlayFlg)
                {
                    this.mPlayer.Pause();
                    mPlayFlg = false;
                    playText.Text = "\ue633";
                }
                else
                {
                    mPlayFlg = true;
                    playText.Text = "\ue93e";
                    this.mPlayer.Play();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        private void btnSound_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The volume slider handler is detached while its value is set here; otherwise
                // setting it to 0 would re-mute the player and restoring it would rewrite the
                // volume. There is no catch, so exceptions propagate, but the finally block always
                // reattaches it.
                sliderVolumeLine.ValueChanged -= sliderVolumeLine_ValueChanged;
                if (mPlayer.Mute)
                {
                    mPlayer.Mute = false;
                    mPlayer.Volume = mMuteVol;
                    sliderVolumeLine.Value = mMuteVol;
                    soundText.Text = "\ue6a9";
                }
                else
                {
                    mPlayer.Mute = true;
                    soundText.Text = "\ue645";
                    // The volume is saved after muting; the mute flag does not change Volume, so
                    // the value from before muting is kept.
                    mMuteVol = mPlayer.Volume;
                    sliderVolumeLine.Value = 0;
                }
               
            }
            finally
            {
                sliderVolumeLine.ValueChanged += sliderVolumeLine_ValueChanged;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void sliderTimeLine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
            }
            finally
            {
                // Clearing the flag lets TimeChanged and PositionChanged resume driving the slider
                // and the elapsed-time text.
                this.mIsDrag = false;
            }
        }

        private void sliderTimeLine_DragStarted(object sender, DragStartedEventArgs e)
        {
            this.mIsDrag = true;
        }

        private void sliderTimeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                // Seeks only during a drag. Outside one, value changes come from
                // Events_PlayerPositionChanged, and seeking on them would feed the player's own
                // position back to it.
                if (this.mIsDrag)
                {
                    tbPassedTime.Text = TimeSpan.FromMilliseconds(mMediaDuration * e.NewValue).ToString(@"hh\:mm\:ss");
                    this.mPlayer.Position = (float)e.NewValue;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }
        private void sliderVolumeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.mPlayer != null)
            {
              // The slider value is cast, so it is truncated: 0.9 gives 0.
              var tmpValue= (int) e.NewValue;
                if (tmpValue==0)
                {
                    // Zero mutes the player but leaves Volume unchanged, so any later non-zero
                    // slider value un-mutes it and sets the new volume.
                    this.mPlayer.Mute = true;
                    soundText.Text = "\ue645";
                   return;
                }
              
                this.mPlayer.Mute = false;
                soundText.Text = "\ue6a9";
                this.mPlayer.Volume = tmpValue;
            }
        }
        private void Events_PlayerOpening(object sender, System.EventArgs e)
        {
        }

        //报错
        private void Events_PlayerEncounteredError(object sender, System.EventArgs e)
        {
            LogHelper.Instance.Error("文件[" + this.mFilePath + "]播放失败.");
        }

        //缓冲
        private void Events_PlayerBuffering(object sender, MediaPlayerBuffering e)
        {
            // Above 95 percent, the buffering text is hidden and the total time shown again. From
            // 1 to 95 the percentage replaces the total time. 0 changes nothing.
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
                    // NewCache is truncated for display: 42.7 shows as 42.
                    this.tbCache.Text = string.Format("缓冲%{0}", (int)e.NewCache);
                }));
            }
        }

        //开始
        private void Events_PlayerPlaying(object sender, EventArgs eventArgs)
        {
        }

        //停止
        private void Events_PlayerStopped(object sender, System.EventArgs e)
        {
        }

        //结束音频
        private void Events_MediaEnded(object sender, System.EventArgs e)
        {
            // Runs on the UI thread because it touches the window and closes it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.mMedia != null)
                {
                    // The media's handlers are detached before disposal, because DeInitPlayer only
                    // detaches the player's handlers.
                    this.mMedia.Events.DurationChanged -= Events_DurationChanged;
                    this.mMedia.Events.StateChanged -= Events_StateChanged;
                    this.mMedia.Dispose();
                }
                // Setting this to null makes a later btnPlay_Click create a fresh media, and keeps
                // DeInitPlayer from disposing the same media twice.
                this.mMedia = null;
                StopPlayMedia();
                //播放视频基本结束后把窗体进行自动关闭 

                this.Close();
            }), DispatcherPriority.Normal);
        }

        private void Events_TimeChanged(object sender, MediaPlayerTimeChanged e)
        {
            try
            {

                var newTime = e.NewTime;

                // While the user drags, neither the elapsed-time text nor page turning is updated
                // from playback time.
                if (!this.mIsDrag)
                {
                    TimeSpan playTimeSpan = TimeSpan.FromMilliseconds(newTime);
                    // The text is updated only below the known duration; while mMediaDuration is
                    // still 0, no elapsed time is shown.
                    if (newTime < mMediaDuration)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.tbPassedTime.Text = TimeSpan.FromMilliseconds(newTime).ToString(@"hh\:mm\:ss");
                        }));
                    }

                    if (this.mdicTurnPageIndex.Count > 0 && TurnPageCallBack != null)
                    {
                        foreach (var item in this.mdicTurnPageIndex)
                        {
                            var nkeySecond = item.Key;
                            var nPageIndex = item.Value;
                            // Compares truncated seconds. At 65432 ms, TotalSeconds is 65.432,
                            // giving 65; a key of 65 that maps to page 3 calls
                            // TurnPageCallBack(3). Only the first matching key is used.
                            if ((int)playTimeSpan.TotalSeconds == nkeySecond)
                            {
                                // The callback is queued at Background priority, so it runs after
                                // pending input and rendering work on the UI thread.
                                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    TurnPageCallBack.Invoke(nPageIndex);
                                }));
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception e1)
            {
                LogHelper.Instance.Error(e1);
            }
        }

        private void Events_PlayerPositionChanged(object sender, MediaPlayerPositionChanged e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    if (!this.mIsDrag)
                    {
                        // NewPosition is written straight to the slider, which uses the same
                        // fractional scale as the seek code.
                        this.sliderTimeLine.Value = e.NewPosition;
                    }
                }
                catch (Exception e1)
                {
                    LogHelper.Instance.Error(e1);
                }
            }));
        }

        private void Events_StateChanged(object sender, MediaStateChange e)
        {
        }

        private void Events_DurationChanged(object sender, MediaDurationChange e)
        {
            // Stored before the dispatch so that the time and seek calculations use the new length
            // at once; the field is written outside the UI thread.
            mMediaDuration = e.NewDuration;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    this.tbSumTime.Text = TimeSpan.FromMilliseconds(e.NewDuration).ToString(@"hh\:mm\:ss");
                }
                catch (Exception e1)
                {
                    LogHelper.Instance.Error(e1);
                }
            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter closes the window through the close button's handler; the handler does not
            // read its event arguments, so passing null is enough.
            if (e.Key == Key.Enter)
            {
                this.btnClose_Click(sender, null);
            }
        }
    }
}
