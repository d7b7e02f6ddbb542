using System;
using Prism.Mvvm;
using WELDEDEX.TeacherSpace.CommonUI.Event;
using Word = Microsoft.Office.Interop.Word;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    /// <summary>
    /// Opens a Word document read-only in Word (COM) and hands the document window to the view through NotifyHandler;
    /// Notify closes the document and Word.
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
        /// Closes the document and Word and returns this instance; the argument is ignored.
        /// </summary>
        public object Notify(object value)
        {
            Close();
            return this;
        }
    }
}
