/*
 * A WPF window base class that runs caller-supplied callbacks around closing. It can let the user
 * drag the window from anywhere with the left mouse button, and it clears a per-type window flag
 * once closed. On closing, ExcuteMethodOnClosing runs before the base handlers. On closed,
 * ExcuteMethodOnClosed runs, then OnClosedCallBack, then WindowFlagHelper's flag for SDKWindowType
 * is set to false, and then the base handler runs. TokenInvalid shows a warning toast through
 * ShowSDKMessageMethod and then closes the window, which triggers the same closing path.
 */
using SELMELIO.Windows;
using System;
using System.Windows;
using System.Windows.Input;

namespace lanvoto.utility.View
{
    public class SDKBaseWindow : Window
    {

        #region 属性

        #region SDKWindowType
        /// <summary>
        /// Chooses which flag OnClosed clears; if it is never set, the flag for its type's default
        /// value is cleared.
        /// </summary>
        private SDKWindowType _sdkWindowType;
        public SDKWindowType SDKWindowType
        {
            get { return _sdkWindowType; }
            set { _sdkWindowType = value; }
        }
        #endregion

        #region ExcuteMethodOnClosing 窗体关闭前回调方法
        private Action _excuteMethodOnClosing;
        public Action ExcuteMethodOnClosing
        {
            get { return _excuteMethodOnClosing; }
            set { _excuteMethodOnClosing = value; }
        }
        #endregion
        #region ExcuteMethodOnClosed 窗体关闭是回调方法
        private Action _excuteMethodOnClosed;

        public Action ExcuteMethodOnClosed
        {
            get { return _excuteMethodOnClosed; }
            set { _excuteMethodOnClosed = value; }
        }
        #endregion
        #region OnClosedCallBack 窗口关闭时候的一个回调
        private Action<Window> _onClosedCallBack;

        public Action<Window> OnClosedCallBack
        {
            get { return _onClosedCallBack; }
            set { _onClosedCallBack = value; }
        }
        #endregion

        #region 供调用方调用的SDK消息回调
        private Action<SdkMessage> _excuteSdkMessageMehtod;
        public Action<SdkMessage> ExcuteSDKMessageMehtod
        {
            get { return _excuteSdkMessageMehtod; }
            set { _excuteSdkMessageMehtod = value; }
        }
        #endregion

        #region 弹出窗方法
        private Action<ToastInfo> _showSDKMessageMethod;
        public Action<ToastInfo> ShowSDKMessageMethod
        {
            get { return _showSDKMessageMethod; }
            set { _showSDKMessageMethod = value; }
        }
        #endregion

        #region IsClosed 窗口是否关闭
        /// <summary>
        /// Only a stored value: nothing in this class sets it, OnClosed included.
        /// </summary>
        private bool _isClosed;

        public bool IsClosed
        {
            get { return _isClosed; }
            set { _isClosed = value; }
        }
        #endregion



        #region 是否可拖动窗体

        /// <summary>
        /// Backed by a dependency property so it can be bound or styled; the default is false, so
        /// dragging is off.
        /// </summary>
        public bool IsCanDragMove
        {
            get { return (bool)GetValue(SDKBaseWindow.IsCanDragMoveProperty); }
            set { SetValue(SDKBaseWindow.IsCanDragMoveProperty, value); }
        }

        // 依赖属性
        public static readonly DependencyProperty IsCanDragMoveProperty = DependencyProperty.Register("IsCanDragMove", typeof(bool), typeof(SDKBaseWindow), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));



        #endregion
        #endregion


        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, hence the state check; when
            // dragging is off, the base handler is not called either.
            if (IsCanDragMove && e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
            {
                base.OnPreviewMouseLeftButtonDown(e);
                this.DragMove();
            }



        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
        }
        /// <summary>
        /// token失效的回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TokenInvalid(object sender, EventArgs e)
        {
            if (sender != null)
            {
                SdkMessage sdkMessage = sender as SdkMessage;
                // Acts only when sender is an SdkMessage whose RequestId is null, empty or
                // whitespace; any other sender is ignored.
                if (sdkMessage != null && string.IsNullOrWhiteSpace(sdkMessage.RequestId))
                {
                    //通知用户关掉窗口

                    ToastInfo info = new ToastInfo("提示:", sdkMessage.Message, ToastType.WARN);
                    info.Token = sdkMessage.RequestId;
                    ShowSDKMessageMethod?.Invoke(info);

                    // Close raises OnClosing and OnClosed, so the close callbacks and the flag
                    // reset still run.
                    this.Close();
                }
            }
        }

        private void SendSDKMessage()
        {

        }



        private void HandleSdkMessage(SdkMessage message)
        {

        }

        protected override void OnClosed(EventArgs e)
        {

            // The caller's callbacks run before the flag is cleared and before the base raises the
            // Closed event.
            if (ExcuteMethodOnClosed != null)
            {
                ExcuteMethodOnClosed();
            }
            if (OnClosedCallBack != null)
            {
                OnClosedCallBack(this);
            }
            //窗口关了我就吧flag设置成false
            WindowFlagHelper.GetInstance().SetWindowFlag(this.SDKWindowType, false);


            base.OnClosed(e);
        }



        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (ExcuteMethodOnClosing != null)
            {
                // The callback gets no arguments and so cannot cancel the close; it runs before
                // any Closing handlers do.
                ExcuteMethodOnClosing();
            }



            base.OnClosing(e);
        }
    }
}
