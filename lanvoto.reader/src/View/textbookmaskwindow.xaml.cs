/*
 * Keeps one shared mask window. ShowTextBookMask stretches it over the whole virtual screen, which
 * covers all monitors, sets its owner and shows it. CloseTextBookMask closes it and clears the
 * shared reference, so the next SingleInstance call builds a fresh window. The Closed handler also
 * clears the reference when that same instance is closed any other way.
 */
using SELMELIO.Logs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace lanvoto.reader.View
{
    /// <summary>
    /// TextbookMaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TextbookMaskWindow : Window
    {
        //防止线程锁定对象
        private static object syncLock = new object();

        private static TextbookMaskWindow mTextBookMaskWindow;

        public TextbookMaskWindow()
        {
            InitializeComponent();
            this.Closed += (s, e) =>
            {
                if (mTextBookMaskWindow == this)
                {
                    mTextBookMaskWindow = null;
                }
            };
        }

        /// <summary>
        /// Double-checked locking: the lock is taken only while the instance is null, and the
        /// second check inside it keeps two threads that both saw null from creating two windows.
        /// </summary>
        public static TextbookMaskWindow SingleInstance()
        {
            if (mTextBookMaskWindow == null)
            {
                lock (syncLock)
                {
                    if (mTextBookMaskWindow == null)
                    {
                        mTextBookMaskWindow = new TextbookMaskWindow();
                    }
                }
            }
            return mTextBookMaskWindow;
        }

        public void ShowTextBookMask(Window owner)
        {
            try
            {
                // Does nothing once the shared instance is gone, for example after
                // CloseTextBookMask.
                if (mTextBookMaskWindow == null)
                {
                    return;
                }
                // VirtualScreen bounds every monitor, so X and Y can be negative when a monitor
                // sits left of or above the primary one.
                System.Drawing.Rectangle rectange = System.Windows.Forms.SystemInformation.VirtualScreen;
                this.Left = rectange.X;
                this.Top = rectange.Y;
                this.Width = rectange.Width;
                this.Height = rectange.Height;
                this.Owner = owner;
                mTextBookMaskWindow.Show();
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error(ex.ToString());
            }
        }

        public void CloseTextBookMask()
        {
            if (mTextBookMaskWindow == null)
            {
                return;
            }
            mTextBookMaskWindow.Close();
            mTextBookMaskWindow = null;
        }
    }
}
