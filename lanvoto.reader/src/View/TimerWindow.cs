using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace lanvoto.reader.View
{
    /// <summary>
    /// 阅读器工具的课堂计时器：设置分钟数，"开始"倒计时到零("时间到")，"停止"停止
    /// </summary>
    public class TimerWindow : Window
    {
        private readonly TextBox mMinutesBox = new TextBox { Text = "5", Width = 60, Margin = new Thickness(4) };
        private readonly TextBlock mTimeText = new TextBlock { FontSize = 48, HorizontalAlignment = HorizontalAlignment.Center, Text = "05:00" };
        private readonly DispatcherTimer mTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private TimeSpan mLeft;

        public TimerWindow()
        {
            Title = "定时器";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            var start = new Button { Content = "开始", Width = 60, Margin = new Thickness(4) };
            start.Click += (s, e) => Start();
            var stop = new Button { Content = "停止", Width = 60, Margin = new Thickness(4) };
            stop.Click += (s, e) => mTimer.Stop();
            var tools = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            tools.Children.Add(new TextBlock { Text = "分钟", VerticalAlignment = VerticalAlignment.Center });
            tools.Children.Add(mMinutesBox);
            tools.Children.Add(start);
            tools.Children.Add(stop);
            var root = new StackPanel { Margin = new Thickness(10) };
            root.Children.Add(mTimeText);
            root.Children.Add(tools);
            Content = root;

            mTimer.Tick += (s, e) =>
            {
                mLeft -= TimeSpan.FromSeconds(1);
                if (mLeft <= TimeSpan.Zero)
                {
                    mTimer.Stop();
                    mTimeText.Text = "时间到";
                    return;
                }
                ShowLeft();
            };
            Closed += (s, e) => mTimer.Stop();
        }

        private void Start()
        {
            double minutes;
            if (!double.TryParse(mMinutesBox.Text, out minutes) || minutes <= 0) return;
            mLeft = TimeSpan.FromSeconds(Math.Round(minutes * 60));
            ShowLeft();
            mTimer.Start();
        }

        private void ShowLeft()
        {
            mTimeText.Text = string.Format("{0:00}:{1:00}", (int)mLeft.TotalMinutes, mLeft.Seconds);
        }
    }
}
