// Stand-in for Microsoft.Office.Interop.Word (Word is not installed here): only the members this suite calls.
// Starting Word fails with a COMException, so the callers take their error path.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class ApplicationClass : _Application
    {
        public ApplicationClass()
        {
            throw new COMException("Office is not installed");
        }

        public Documents Documents { get; }

        public bool Visible { get; set; }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Documents
    {
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert,
            ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding,
            ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog,
            ref object XMLTransform)
        {
            throw new COMException("Office is not installed");
        }
    }

    public class Document
    {
        public Window ActiveWindow { get; }

        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            throw new COMException("Office is not installed");
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Window
    {
        public int Hwnd { get; }
    }

    public enum WdExportFormat
    {
        wdExportFormatPDF
    }

    public enum WdExportOptimizeFor
    {
        wdExportOptimizeForPrint
    }

    public enum WdExportRange
    {
        wdExportAllDocument
    }

    public enum WdExportItem
    {
        wdExportDocumentContent
    }

    public enum WdExportCreateBookmarks
    {
        wdExportCreateWordBookmarks
    }
}
