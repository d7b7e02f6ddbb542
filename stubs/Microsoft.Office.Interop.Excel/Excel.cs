// Stand-in for Microsoft.Office.Interop.Excel (Excel is not installed here): only the members this suite calls.
// Starting Excel fails with a COMException, so the callers take their error path.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public bool DisplayFunctionToolTips { get; set; }
        public bool DisplayFullScreen { get; set; }
        public XlWindowState WindowState { get; set; }
        public bool ShowDevTools { get; set; }
        public bool ShowSelectionFloaties { get; set; }
        public bool ShowStartupDialog { get; set; }
        public bool ShowWindowsInTaskbar { get; set; }
        public bool ShowMenuFloaties { get; set; }
        public bool ShowToolTips { get; set; }
        public int Hwnd { get; }
        public Workbooks Workbooks { get; }

        public void Quit()
        {
        }
    }

    public class ApplicationClass : Application
    {
        public ApplicationClass()
        {
            throw new COMException("Office is not installed");
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            throw new COMException("Office is not installed");
        }
    }

    public class Workbook
    {
        public Sheets Worksheets { get; }
        public Windows Windows { get; }
        public bool Saved { get; set; }

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null, object Quality = null,
            object IncludeDocProperties = null, object IgnorePrintAreas = null, object From = null, object To = null,
            object OpenAfterPublish = null, object FixedFormatExtClassPtr = null)
        {
            throw new COMException("Office is not installed");
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
        }
    }

    public class Sheets
    {
        public object this[object Index] => null;
    }

    public class Worksheet
    {
    }

    public class Windows
    {
        public Window this[object Index] => null;
    }

    public class Window
    {
        public int Hwnd { get; }
    }

    public enum XlWindowState
    {
        xlMinimized
    }

    public enum XlFixedFormatType
    {
    }

    public enum XlFixedFormatQuality
    {
        xlQualityStandard
    }
}
