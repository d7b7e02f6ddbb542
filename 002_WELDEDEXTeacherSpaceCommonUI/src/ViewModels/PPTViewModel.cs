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
    /// Runs a presentation as a windowed slide show in PowerPoint (COM) and hands the show window to the view through
    /// NotifyHandler. The PowerPoint add-ins are switched off while the show runs (ResetComAddIn switches them on again).
    /// SelIndex is the 1-based slide shown; SlideChanged tells of every change.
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
        /// Slide size (points), for the aspect ratio of the view.
        /// </summary>
        public double Width { get; private set; } = 4;

        public double Height { get; private set; } = 3;

        private int selIndex;
        public int SelIndex { get => selIndex; set => SetProperty(ref selIndex, value); }

        public int TotalCount { get; private set; }

        public List<string> SlideNames { get; private set; } = new List<string>();

        /// <summary>
        /// False once opening has failed.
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
                // SetTimeOutFailed has already reported the failure.
                Close();
                return;
            }
            IsSuccess = args.IsSuccess;
            NotifyHandler?.Invoke(this, args);
        }

        /// <summary>
        /// The progress window gave up waiting: report the failure and drop the show if it still comes.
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
                // the show was ended in PowerPoint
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
        /// Called after the view has moved or resized the show window: gives the show the keyboard again.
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
        /// Closes the show and PowerPoint and returns this instance; the argument is ignored.
        /// </summary>
        public object Notify(object value)
        {
            Close();
            return this;
        }
    }
}
