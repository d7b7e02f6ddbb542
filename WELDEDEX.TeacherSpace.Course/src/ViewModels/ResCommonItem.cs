/*
 * Resource item that announces its own clicks. Each of its two commands publishes the item itself
 * through the injected event aggregator, one on ClickItemEvent and one on ClickItemOffLineEvent,
 * and subscribers decide how to open it.
 */
using Prism.Commands;
using Prism.Events;
using WELDEDEX.TeacherSpace.CommonUI;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class ResCommonItem : CommonItem
    {
        private IEventAggregator _eventor;
        private DelegateCommand _clickItem;
        private DelegateCommand _clickItemOffLine;

        public ResCommonItem(IEventAggregator eventor)
        {
            // The aggregator must be non-null, because it is only dereferenced when a command
            // runs.
            _eventor = eventor;
        }

        /// <summary>
        /// 点击资源
        /// </summary>
        public DelegateCommand ClickItemCommand
        {
            get
            {
                // Created once per item and cached in the field.
                return _clickItem ?? (_clickItem = new DelegateCommand(ExecuteCommandName));
            }
        }

        private void ExecuteCommandName()
        {
            _eventor.GetEvent<ClickItemEvent>().Publish(this);
        }

        /// <summary>
        /// 点击离线资源
        /// </summary>
        public DelegateCommand ClickItemOffLineCommand
        {
            get
            {
                return _clickItemOffLine ?? (_clickItemOffLine = new DelegateCommand(ExecuteCommandNameOffLine));
            }
        }

        private void ExecuteCommandNameOffLine()
        {
            _eventor.GetEvent<ClickItemOffLineEvent>().Publish(this);
        }
    }
}
