using System;
using Prism.Mvvm;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using Word = Microsoft.Office.Interop.Word;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// 在 Word（COM）中以只读方式打开文档，并通过 NotifyHandler 把文档窗口交给视图；
    /// Notify 关闭文档和 Word
    /// </summary>
    public class WordViewModel : BindableBase, INotifyToView
    {
        private Word.ApplicationClass wordApp;
        private Word.Document document;

        public event EventHandler<object> NotifyHandler;

        private string fileName;
        public string FileName { get => fileName; set => SetProperty(ref fileName, value); }

        public void Open(string file)
        {
            var args = new FileEventArgs { FileName = file };
            try
            {
                Close();
                wordApp = new Word.ApplicationClass();
                object path = file, readOnly = true, visible = true, missing = Type.Missing;
                document = wordApp.Documents.Open(ref path, ref missing, ref readOnly, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref visible,
                    ref missing, ref missing, ref missing, ref missing);
                wordApp.Visible = true;
                args.ExtraHwnd = new IntPtr(document.ActiveWindow.Hwnd);
                args.IsSuccess = true;
            }
            catch (Exception ex)
            {
                args.ErrorMsg = ex.Message;
                args.ErrorType = ex.GetType().Name;
            }
            NotifyHandler?.Invoke(this, args);
        }

        public void Close()
        {
            if (wordApp == null)
            {
                return;
            }
            object saveChanges = false, missing = Type.Missing;
            try
            {
                document?.Close(ref saveChanges, ref missing, ref missing);
                ((Word._Application)wordApp).Quit(ref saveChanges, ref missing, ref missing);
            }
            catch (Exception)
            {
            }
            document = null;
            wordApp = null;
            GC.Collect();
        }

        /// <summary>
        /// 关闭文档和 Word 并返回本实例，忽略参数
        /// </summary>
        public object Notify(object value)
        {
            Close();
            return this;
        }
    }
}
