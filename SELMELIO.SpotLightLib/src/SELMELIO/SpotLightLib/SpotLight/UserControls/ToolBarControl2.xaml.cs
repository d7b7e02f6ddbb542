/*
 * A toolbar that turns clicks into events for its host. Each button or check box raises its own
 * event and passes along the original sender and arguments. The drawing tool check boxes share one
 * handler, which makes them behave like a radio group and reports the chosen tool as the integer
 * in the box's Tag.
 */
using SELMELIO.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// ToolBarControl2.xaml 的交互逻辑
    /// </summary>
    public partial class ToolBarControl2 : UserControl
    {
        #region 事件

        /// <summary>
        /// 聚光灯关闭
        /// </summary>
        public event EventHandler LightOff;

        /// <summary>
        /// 聚光灯打开
        /// </summary>
        public event EventHandler LightOn;

        /// <summary>
        /// 全屏截图
        /// </summary>
        public event EventHandler FullScreen;

        /// <summary>
        /// 正常截屏
        /// </summary>
        public event EventHandler NormaoScreen;

        /// <summary>
        /// 画笔
        /// </summary>
        public event EventHandler PencilModel;

        /// <summary>
        /// 操作类型
        /// </summary>
        public event System.EventHandler<OperateTypeEventArgs> OperateTypeHandler;

        /// <summary>
        /// 退出
        /// </summary>
        public event EventHandler Exit;
        #endregion

        public ToolBarControl2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exitbtn_Click(object sender, RoutedEventArgs e)
        {
            Exit?.Invoke(sender, e);
        }

        private void lightcb_Checked(object sender, RoutedEventArgs e)
        {
            LightOff?.Invoke(sender, e);
        }

        private void lightcb_Unchecked(object sender, RoutedEventArgs e)
        {
            LightOn?.Invoke(sender, e);
        }

        private void fullscreencb_Checked(object sender, RoutedEventArgs e)
        {
            FullScreen?.Invoke(sender, e);
        }

        private void fullscreencb_Unchecked(object sender, RoutedEventArgs e)
        {
            NormaoScreen?.Invoke(sender, e);
        }

        /// <summary>
        /// The pencil control is a plain button with no checked state, so every click raises
        /// PencilModel.
        /// </summary>
        private void pencb_Click(object sender, RoutedEventArgs e)
        {
            PencilModel?.Invoke(sender, e);
        }

        /// <summary>
        /// 切换画图工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbRectange_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from anything other than a check box are ignored.
            if (!(sender is CheckBox))
            {
                return;
            }
            var cb = sender as CheckBox;
            // A missing or empty Tag stops here. In the toolbar layout, the Tag holds the tool
            // number, 0 to 5.
            if (cb == null || cb.Tag == null || string.IsNullOrEmpty(cb.Tag.ToString())) return;
            string str = cb.Tag.ToString();
            int number = -1;
            int.TryParse(str, out number);
            if (number == -1) return;
            // Unchecks every tool box that VisualHelper finds in stackPanel before checking the
            // clicked one, so only the clicked tool shows as active.
            foreach (var item in VisualHelper.GetChildObjects<SELMELIO.CaptureLib.CustomControl.IconHorizontalTextCheckBox>(this.stackPanel))
            {
                item.IsChecked = false;
            }
            cb.IsChecked = true;
            // The host receives the tool number through OperateTypeEventArgs, for example 2 when
            // cbArrow is clicked.
            OperateTypeHandler?.Invoke(sender, new OperateTypeEventArgs(number));
        }
    }

    /// <summary>
    /// 操作类型
    /// </summary>
    public class OperateTypeEventArgs : EventArgs
    {
        /// <summary>
        /// 类型
        /// </summary>
        public int OperateType { set; get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type"></param>
        public OperateTypeEventArgs(int type)
        {
            this.OperateType = type;
        }
    }
}
