/*
 * Confirms ending the countdown: it publishes QuitClockEvent through the event aggregator, closes
 * the open QuitClockTips dialog with a true result and sends a "timer over" usage event.
 */
using Prism.Commands;
using Prism.Events;
using System.Linq;
using System.Windows;
using WELDEDEX.TeacherBoard.CommonUI.Event;
using WELDEDEX.TeacherBoard.CommonUI.Views;


using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public class QuitClockTipsViewModel
    {
        private IEventAggregator _ea;

        public QuitClockTipsViewModel(IEventAggregator ea)
        {
            _ea = ea;
        }

        private DelegateCommand _endTimeCommand;
        public DelegateCommand EndTimeCommand => _endTimeCommand ?? (_endTimeCommand = new DelegateCommand(ExecuteEndTimeCommand));

        void ExecuteEndTimeCommand()
        {
            _ea.GetEvent<QuitClockEvent>().Publish();
            // DialogResult 为 true 时关闭对话框，BeginCountDownWindowViewModel（ShowDialog() == true）随即停止倒计时
            var tips = Application.Current.Windows.OfType<QuitClockTips>().FirstOrDefault();
            // Nothing is set when no QuitClockTips window is open.
            if (tips != null)
            {
                tips.DialogResult = true;
            }

            string eventId = "teacher_click_newwhiteboard_timerover";
            BigMessage message = DataManager.Instance.GetMessageInfo(eventId, "", "");
            new BigDataService().SendMessageAsync(message);
        }

        /// <summary>
        /// Closes the first open window of type T, if any.
        /// </summary>
        public void Closed<T>() where T : Window
        {
            Application.Current.Windows.OfType<T>().FirstOrDefault()?.Close();
        }
    }
}
