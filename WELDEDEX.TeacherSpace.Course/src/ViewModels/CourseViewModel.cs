/*
 * Holds the state of a course screen with a collapsible clip panel and a full-screen toggle.
 * ExecuteHideCommand flips Hide and derives the panel width, button orientation, arrow text and
 * each clip item's visibility from it. All of these raise change notifications through
 * SetProperty. The full-screen command keeps its state only in the caption text and switches the
 * window it is given between modes. Commands are created lazily on the first read of their
 * properties.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.Common.Extentions;
using System.Collections.ObjectModel;
using Prism.Events;
using Prism.Regions;

using System.Windows.Threading;
using WELDEDEX.TeacherSpace.Course.Views;
using WELDEDEX.TeacherSpace.Core.Model;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.CommonUI.Views;


namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    public class CourseViewModel : BindableBase
    {
       
        public CourseViewModel()
        {
            // Seeds six sample clips, all visible, to match the expanded initial state.
            ClipItems = new ObservableCollection<ClipItem>();
            ClipItems.Add(new ClipItem { ClipName = "这是图片这是图片这是图片这是图片这是图片.jpg", ShowState = Visibility.Visible, ResourcesType = "学案" });
            ClipItems.Add(new ClipItem { ClipName = "这是一个.ppt", ShowState = Visibility.Visible, ResourcesType = "微课" });
            ClipItems.Add(new ClipItem { ClipName = "这是一个表格.xls", ShowState = Visibility.Visible, ResourcesType = "练习" });
            ClipItems.Add(new ClipItem { ClipName = "这是一个音频.mp3", ShowState = Visibility.Visible, ResourcesType = "微课" });
            ClipItems.Add(new ClipItem { ClipName = "这是一个视频.mp4", ShowState = Visibility.Visible, ResourcesType = "微课" });
            ClipItems.Add(new ClipItem { ClipName = "abc.wav", ShowState = Visibility.Visible, ResourcesType = "微课" });
        }
        /// <summary>
        /// Arrow shown on the collapse button: "&gt;" while expanded and "&lt;" while collapsed.
        /// </summary>
        private string contractionButton = ">";



        public string ContractionButton
        {
            get { return contractionButton; }
            set { SetProperty(ref contractionButton, value); }
        }

        private DelegateCommand<Window> hideCommand;
        public DelegateCommand<Window> HideCommand
        {
            get
            {
                return hideCommand ?? (hideCommand = new DelegateCommand<Window>(ExecuteHideCommand));
            }
        }
        /// <summary>
        /// Each call inverts the state. From expanded, Hide becomes true, the width becomes 120,
        /// the orientation vertical, the arrow "&lt;" and the items collapsed. The next call
        /// restores 300, horizontal, "&gt;" and visible items. The Window argument is not read.
        /// </summary>
        void ExecuteHideCommand(Window w)
        {
            Hide = !Hide;
            ClipPannelWidth = Hide ? 120 : 300;
            ClipOpFangXiang = Hide ? Orientation.Vertical : Orientation.Horizontal;
            // Reads the field, which the Hide setter above has already updated.
            if (hide)
            {
                ContractionButton = "<";
            }
            else
            {
                ContractionButton = ">";
            }
            // Only items present now are changed, so clips added later keep whatever ShowState
            // they were given.
            foreach (var item in ClipItems)
            {
                item.ShowState = Hide ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private bool hide = false;
        public bool Hide
        {
            get { return hide; }
            set { SetProperty(ref hide, value); }
        }

        private double clipPannelWidth = 300;
        public double ClipPannelWidth
        {
            get { return clipPannelWidth; }
            set { SetProperty(ref clipPannelWidth, value); }
        }

        /// <summary>
        /// Starts at the enum default, Horizontal, which matches the expanded panel.
        /// </summary>
        private Orientation clipOpFangXiang;
        public Orientation ClipOpFangXiang
        {
            get { return clipOpFangXiang; }
            set { SetProperty(ref clipOpFangXiang, value); }
        }

        /// <summary>
        /// Replacing the collection raises no change notification, so bound views keep the old
        /// instance.
        /// </summary>
        public ObservableCollection<ClipItem> ClipItems { get; set; }


        private DelegateCommand outClassCommand;
        public DelegateCommand OutClassCommand
        {
            get
            {
                if (outClassCommand == null)
                {
                    outClassCommand = new DelegateCommand(() => 
                    {
                        ViewA viewA = new ViewA();

                    });
                }
                return outClassCommand;
            }
        }

        /// <summary>
        /// The caption doubles as the full-screen flag: the command below compares it with its
        /// initial value to decide which way to switch.
        /// </summary>
        private string fullScrennTxt = "全屏";

        public string FullScrennTxt
        {
            get { return fullScrennTxt; }
            set { SetProperty(ref fullScrennTxt, value); }
        }
        private string fullScrennImage = "../Resources/Group3055.png";

        public string FullScrennImage
        {
            get { return fullScrennImage; }
            set { SetProperty(ref fullScrennImage, value); }
        }
        private DelegateCommand<Window> operationScreenCommand;
        public DelegateCommand<Window> OperationScreenCommand
        {
            get
            {
                if (operationScreenCommand == null)
                {
                    // The window argument must be non-null, since both branches dereference it.
                    // The caption and image are set together so they stay in step.
                    operationScreenCommand = new DelegateCommand<Window>((Window w) => 
                    {
                        if (fullScrennTxt == "全屏")
                        {
                            w.GoFullscreen();
                            FullScrennTxt = "退出全屏";
                            FullScrennImage = "../Resources/Group286520.png";
                        }
                        else
                        {
                            w.ExitFullscreen();
                            FullScrennTxt = "全屏";
                            FullScrennImage = "../Resources/Group3055.png";
                        }
                    });
                }
                return operationScreenCommand;
            }
        }

    }
}
