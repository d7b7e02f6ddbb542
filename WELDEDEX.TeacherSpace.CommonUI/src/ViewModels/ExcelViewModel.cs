/*
 * Opens an Excel workbook in a separate Excel process through COM interop and hands its window
 * handle to the view. The dialog service calls OnDialogOpened with a "FileName" parameter. Open
 * then starts Excel, tunes its display, opens the book and raises NotifyHandler with a
 * FileEventArgs, so that a view subscribed through INotifyToView can embed the handle. Close is
 * reached from OnDialogClosed, Notify or the next Open. It shuts the workbook and Excel down using
 * the shared excelApp, workBook and hwndBook.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Excel = Microsoft.Office.Interop.Excel;
using Win32;
using WELDEDEX.TeacherSpace.CommonUI.Event;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class ExcelViewModel : BindableBase, IDialogAware, INotifyToView
    {
        /// <summary>
        /// Window handle passed to the view and later sent the quit and close messages; Close
        /// resets it to 0.
        /// </summary>
        private nint hwndBook = (nint)0;

        public Excel.Application excelApp = null;
        public Excel.Workbook workBook = null;


        public ExcelViewModel()
        {
            this.Title = "打开Excel文件";
        }

        public event EventHandler<object> NotifyHandler;

        public string FileName { get; set; }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }


        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            Close();
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Both checks throw before Excel starts, so a missing parameter starts no Excel
            // process.
            if (parameters == null) throw new ArgumentNullException("需要参数");
            if (!parameters.ContainsKey("FileName")) throw new ArgumentException("需要FileName参数");
            string txtFileName = parameters.GetValue<string>("FileName");
            this.Open(txtFileName);
        }

        private DelegateCommand okCommand;
        public DelegateCommand OKCommand =>
            okCommand ?? (okCommand = new DelegateCommand(ExecuteOKCommand));

        void ExecuteOKCommand()
        {
            DialogParameters param = new DialogParameters();
            param.Add("UserName", "DemoUser");
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, param));
        }
        private DelegateCommand cancelCommand;
        public DelegateCommand CancelCommand =>
           cancelCommand ?? (cancelCommand = new DelegateCommand(ExecuteCancelCommand));

        void ExecuteCancelCommand()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        public void Open(string excelName)
        {
            string txtFileName = excelName;
            var win32Window = (nint)0;
            try
            {

                // Closes any workbook from an earlier call first, so one instance holds at most
                // one open workbook.
                this.Close();
                excelApp = new Excel.ApplicationClass();//创建excel对象
                excelApp.DisplayAlerts = false;
                excelApp.Visible = true;

                excelApp.DisplayFunctionToolTips = false; //Excel 的文档信息和函数工具提示，是否在鼠标移动到单元格的时候显示相应的文档信息或函数相关信息。
                excelApp.DisplayFullScreen = true; //是否以全屏模式打开文档，我其实不太区分什么是全屏和最大化，虽然底层的值不同。

                excelApp.WindowState = Excel.XlWindowState.xlMinimized; //规定应用程序的窗口状态，必须为下面的常量：xlMaximized（最大化）、xlMinimized（最小化）、xlNormal（常规）
                excelApp.ShowDevTools = false; //宏录制按钮的隐藏显示
                excelApp.ShowSelectionFloaties = false;//选中文本的时候是否显示气泡
                excelApp.ShowStartupDialog = false; //是否显示启动对话框
                excelApp.ShowWindowsInTaskbar = false; //是否显示启动模板、存在最近文档的工作簿的窗体 选项叫做：显示启动任务栏。
                excelApp.ShowMenuFloaties = false; //我们可以在Excel中左键选中多个单元格，然后右键单元格，出现各种选项，我们称之为浮动菜单。 设置该项为false，就是隐藏这个菜单，true就是显示
                excelApp.ShowToolTips = false; //是否显示任何的工具提示、注释

                workBook = excelApp.Workbooks.Open(
                    txtFileName,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing,
                               Type.Missing);

                Excel.Worksheet ws = (Excel.Worksheet)workBook.Worksheets[1];
                // The value handed on is the application's main window handle from the next
                // assignment.
                hwndBook = new IntPtr(workBook.Windows[1].Hwnd);
                hwndBook = new IntPtr(excelApp.Hwnd);
                var parentWin32Window = hwndBook;
                // When that window has a parent, the loop climbs to the top-level ancestor and
                // keeps it in win32Window. It stops once GetParent returns 0.
                if (User32.GetParent(parentWin32Window) != 0)
                {
                    while (parentWin32Window != 0)
                    {
                        parentWin32Window = User32.GetParent(parentWin32Window);
                        if (parentWin32Window == 0) { break; }
                        win32Window = parentWin32Window;
                    }
                }
                User32.ShowWindow(hwndBook, (int)WinAPIEnums.ShowWindowEnum.Show);
            }
            catch (Exception ex)
            {

            }
            // Raised whether or not the try block succeeded, because its exceptions are swallowed.
            // Listeners learn of a failure only through the handle, which is 0 if none was ever
            // obtained.
            NotifyHandler?.Invoke(this, new FileEventArgs { ExtraHwnd = hwndBook, FileName = txtFileName });
            // The ancestor is hidden only after listeners have been notified.
            if (win32Window != 0)
                User32.ShowWindow(win32Window, (int)WinAPIEnums.ShowWindowEnum.Hide);
        }

        public void Close()
        {
            // Returns at once when neither a workbook nor Excel is open, so a second call from
            // Notify or OnDialogClosed does nothing.
            if (workBook == null && excelApp == null) return;
            try
            {
                // Marking the book saved lets Close discard changes without a save prompt.
                this.workBook.Saved = true;
                this.workBook?.Close();
            }
            catch (Exception ex)
            {
            }

            this.workBook = null;
            try
            {
                this.excelApp?.Quit();//退出
            }
            catch (Exception ex)
            {
            }
            this.excelApp = null;
            // Posted after Quit to the stored handle; the messages are queued, not waited on.
            if (hwndBook != 0)
            {
                User32.PostMessage(hwndBook, (int)MsgEnums.WM_QUIT, 0, 0);
                User32.PostMessage(hwndBook, (int)MsgEnums.WM_CLOSE, 0, 0);
            }
            hwndBook = (nint)0;
            // Forces a collection so that dropped COM wrappers for the workbook can be finalized.
            GC.Collect();
        }

        /// <summary>
        /// Closes the workbook and Excel and returns this instance; the argument is ignored.
        /// </summary>
        public object Notify(object value)
        {
            Close();
            return this;
        }

    }
}
