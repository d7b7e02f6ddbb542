using System.Windows;

namespace WELDEDEX.TeacherBoard.CommonUI.Views
{
    /// <summary>
    /// 结束倒计时的确认框：确认时 DialogResult 为 true，取消时关闭
    /// </summary>
    public partial class QuitClockTips : Window
    {
        public QuitClockTips()
        {
            InitializeComponent();
        }
    }
}
