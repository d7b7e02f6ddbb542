using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Prism.Commands;
using Prism.Mvvm;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using Win32;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 在 PowerPoint（COM）中以窗口方式放映演示文稿，并通过 NotifyHandler 把放映窗口交给视图。
    /// 放映期间关闭 PowerPoint 加载项（ResetComAddIn 重新启用）。SelIndex 为当前幻灯片（从 1 开始），SlideChanged 通知每次切换
    /// </summary>
    public class PPTViewModel : BindableBase, INotifyToView
    {
        private PowerPoint.ApplicationClass pptApp;
        private PowerPoint.Presentation presentation;
        private PowerPoint.SlideShowWindow showWindow;
        private readonly List<COMAddIn> disabledAddIns = new List<COMAddIn>();
        private volatile bool timedOut;

        public event EventHandler<object> NotifyHandler;

        public event Action SlideChanged;

        private string fileName;
        public string FileName { get => fileName; set => SetProperty(ref fileName, value); }

        /// <summary>
        /// 幻灯片尺寸（点），用于视图的宽高比
        /// </summary>
        public double Width { get; private set; } = 4;

        public double Height { get; private set; } = 3;

        private int selIndex;
        public int SelIndex { get => selIndex; set => SetProperty(ref selIndex, value); }

        public int TotalCount { get; private set; }

        public List<string> SlideNames { get; private set; } = new List<string>();

        /// <summary>
        /// 打开失败后为 false
        /// </summary>
        public bool IsSuccess { get; private set; } = true;

        public void Open(string file)
        {
            timedOut = false;
            var args = new FileEventArgs { FileName = file };
            try
            {
                Close();
                pptApp = new PowerPoint.ApplicationClass();
                foreach (COMAddIn addIn in pptApp.COMAddIns)
                {
                    if (addIn.Connect)
                    {
                        addIn.Connect = false;
                        disabledAddIns.Add(addIn);
                    }
                }
                presentation = pptApp.Presentations.Open(file, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                Width = presentation.PageSetup.SlideWidth;
                Height = presentation.PageSetup.SlideHeight;
                TotalCount = presentation.Slides.Count;
                SlideNames = Enumerable.Range(1, TotalCount).Select(i => $"第{i}页").ToList();
                presentation.SlideShowSettings.ShowType = PowerPoint.PpSlideShowType.ppShowTypeWindow;
                pptApp.SlideShowNextSlide += PptApp_SlideShowNextSlide;
                showWindow = presentation.SlideShowSettings.Run();
                args.ExtraHwnd = new IntPtr(showWindow.HWND);
                args.IsSuccess = true;
            }
            catch (Exception ex)
            {
                args.ErrorMsg = ex.Message;
                args.ErrorType = ex.GetType().Name;
            }
            if (timedOut)
            {
                // SetTimeOutFailed 已报告失败
                Close();
                return;
            }
            IsSuccess = args.IsSuccess;
            NotifyHandler?.Invoke(this, args);
        }

        /// <summary>
        /// 进度窗口等待超时：报告失败，放映若之后才启动则丢弃
        /// </summary>
        public void SetTimeOutFailed()
        {
            timedOut = true;
            IsSuccess = false;
            NotifyHandler?.Invoke(this, new FileEventArgs { FileName = FileName, ErrorMsg = "打开超时", ErrorType = "timeout" });
        }

        private void PptApp_SlideShowNextSlide(PowerPoint.SlideShowWindow wn)
        {
            SelIndex = wn.View.CurrentShowPosition;
            SlideChanged?.Invoke();
        }

        private void OnShow(Action<PowerPoint.SlideShowWindow> action)
        {
            try
            {
                if (showWindow != null)
                {
                    action(showWindow);
                }
            }
            catch (Exception)
            {
                // 放映已在 PowerPoint 中结束
            }
        }

        public DelegateCommand UpCommand => new DelegateCommand(() => GotoPage(SelIndex - 1));

        public DelegateCommand DownCommand => new DelegateCommand(() => GotoPage(SelIndex + 1));

        public DelegateCommand AnimateUpCommand => new DelegateCommand(ExecuteAnimateUpCommand);

        public DelegateCommand AnimateDownCommand => new DelegateCommand(ExecuteAnimateDownCommand);

        public void GotoPage(int page)
        {
            OnShow(w => w.View.GotoSlide(page));
        }

        public void ExecuteAnimateUpCommand()
        {
            OnShow(w => w.View.Previous());
        }

        public void ExecuteAnimateDownCommand()
        {
            OnShow(w => w.View.Next());
        }

        public void ActivePPT()
        {
            OnShow(w => w.Activate());
        }

        public bool IsActivePPT()
        {
            bool active = false;
            OnShow(w => active = User32.GetForegroundWindow() == w.HWND);
            return active;
        }

        /// <summary>
        /// 视图移动或调整放映窗口大小后调用：把键盘焦点还给放映
        /// </summary>
        public void UpdatePPTView()
        {
            ActivePPT();
        }

        public void ResetComAddIn()
        {
            foreach (var addIn in disabledAddIns)
            {
                try
                {
                    addIn.Connect = true;
                }
                catch (Exception)
                {
                }
            }
            disabledAddIns.Clear();
        }

        public void Close()
        {
            if (pptApp == null)
            {
                return;
            }
            try
            {
                pptApp.SlideShowNextSlide -= PptApp_SlideShowNextSlide;
                showWindow?.View.Exit();
                presentation?.Close();
                ResetComAddIn();
                pptApp.Quit();
            }
            catch (Exception)
            {
            }
            showWindow = null;
            presentation = null;
            pptApp = null;
            GC.Collect();
        }

        /// <summary>
        /// 关闭放映和 PowerPoint 并返回本实例，忽略参数
        /// </summary>
        public object Notify(object value)
        {
            Close();
            return this;
        }
    }
}
