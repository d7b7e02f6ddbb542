// Stand-in for the Foxit PDF SDK ActiveX control wrapper (AxFoxitPDFSDKProLib, no package): only the members this suite
// and its reader control need. No renderer: it opens a file, counts its pages, keeps the current page, zoom and
// in-memory annotations, and raises the document, zoom, click and error events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FoxitPDFSDKProLib;

namespace AxFoxitPDFSDKProLib
{
    public class AxFoxitPDFSDK : Control
    {
        private readonly Dictionary<int, PDFPageAnnots> pageAnnots = new Dictionary<int, PDFPageAnnots>();
        private bool isOpen;
        private int pageCount;
        private int currentPage;
        private int zoomLevel = 100;

        public event EventHandler OnDocumentOpen;
        public event EventHandler OnDocumentClose;
        public event EventHandler OnZoomChange;
        public new event _DFoxitPDFSDKEvents_OnClickEventHandler OnClick;
        public event _DFoxitPDFSDKEvents_OnDbClickEventHandler OnDbClick;
        public event _DFoxitPDFSDKEvents_OnErrorOccuredEventHandler OnErrorOccured;
#pragma warning disable CS0067 // raised by clicks on drawn annotations and links, which the stand-in does not draw
        public event _DFoxitPDFSDKEvents_OnAnnotCreatedEventHandler OnAnnotCreated;
        public event _DFoxitPDFSDKEvents_OnAnnotDeletedEventHandler OnAnnotDeleted;
        public event _DFoxitPDFSDKEvents_OnAnnotModifiedEventHandler OnAnnotModified;
        public event _DFoxitPDFSDKEvents_OnAnnotLButtonDownEventHandler OnAnnotLButtonDown;
        public event _DFoxitPDFSDKEvents_OnAnnotLButtonUpEventHandler OnAnnotLButtonUp;
        public event _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEventHandler OnAnnotLButtonDbClick;
        public event _DFoxitPDFSDKEvents_OnAnnotRButtonDownEventHandler OnAnnotRButtonDown;
        public event _DFoxitPDFSDKEvents_OnTextHyperLinkEventHandler OnTextHyperLink;
#pragma warning restore CS0067

        /// <summary>
        /// Opens a PDF file; the password is not checked (the stand-in decrypts nothing).
        /// </summary>
        public bool OpenFile(string path, string password)
        {
            if (!File.Exists(path))
            {
                return Fail(1, "File not found: " + path);
            }
            return Open(File.ReadAllBytes(path));
        }

        public bool OpenBuffer(byte[] buffer, int length, string password)
        {
            if (buffer == null || length <= 0 || length > buffer.Length)
            {
                return Fail(2, "Invalid buffer");
            }
            var data = new byte[length];
            Array.Copy(buffer, data, length);
            return Open(data);
        }

        public void CloseFile()
        {
            if (!isOpen)
            {
                return;
            }
            isOpen = false;
            pageCount = 0;
            currentPage = 0;
            pageAnnots.Clear();
            OnDocumentClose?.Invoke(this, EventArgs.Empty);
        }

        public int GetPageCount() => pageCount;

        public int GetCurPage() => currentPage;

        public bool GoToPage(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                return false;
            }
            currentPage = pageIndex;
            return true;
        }

        public int GetZoomLevel() => zoomLevel;

        public void SetZoomLevel(int percent)
        {
            if (percent > 0 && percent != zoomLevel)
            {
                zoomLevel = percent;
                OnZoomChange?.Invoke(this, EventArgs.Empty);
            }
        }

        public PDFPageAnnots GetPageAnnots(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= pageCount)
            {
                return null;
            }
            if (!pageAnnots.TryGetValue(pageIndex, out var annots))
            {
                pageAnnots[pageIndex] = annots = new PDFPageAnnots();
            }
            return annots;
        }

        // Annotations live in memory only: FDF files are neither written nor read.
        public bool ImportAnnotsFromFDFFile(string path) => false;

        public bool ExportAnnotsToFDFFile(string path) => false;

        // The stand-in extracts no text, so a search finds nothing.
        public FindResult FindFileFirst(string path, string password, string text, bool matchCase, bool wholeWord) => null;

        public FindResult FindFileNext() => null;

        public bool GoToSearchResult(FindResult result) => result != null && GoToPage(result.GetFindPageNum());

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            OnClick?.Invoke(this, new _DFoxitPDFSDKEvents_OnClickEvent());
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            OnDbClick?.Invoke(this, new _DFoxitPDFSDKEvents_OnDbClickEvent());
        }

        private bool Open(byte[] data)
        {
            CloseFile();
            string text = Encoding.GetEncoding(28591).GetString(data);
            int header = text.IndexOf("%PDF-", StringComparison.Ordinal);
            if (header < 0 || header > 1024)
            {
                return Fail(3, "Not a PDF document");
            }
            // Page objects are "/Type /Page" (not "/Pages"); pages inside compressed object streams are not seen.
            pageCount = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            isOpen = true;
            OnDocumentOpen?.Invoke(this, EventArgs.Empty);
            return true;
        }

        private bool Fail(int code, string message)
        {
            OnErrorOccured?.Invoke(this, new _DFoxitPDFSDKEvents_OnErrorOccuredEvent { errorCode = code, errMsg = message });
            return false;
        }
    }

    public class _DFoxitPDFSDKEvents_OnClickEvent
    {
    }

    public class _DFoxitPDFSDKEvents_OnDbClickEvent
    {
    }

    public class _DFoxitPDFSDKEvents_OnErrorOccuredEvent
    {
        public int errorCode;
        public string errMsg;
    }

    public class _DFoxitPDFSDKEvents_OnAnnotCreatedEvent
    {
        public int pageIndex;
        public int annotIndex;
    }

    public class _DFoxitPDFSDKEvents_OnAnnotDeletedEvent
    {
    }

    public class _DFoxitPDFSDKEvents_OnAnnotModifiedEvent
    {
        public int pageIndex;
        public int annotIndex;
    }

    public class _DFoxitPDFSDKEvents_OnAnnotLButtonDownEvent
    {
        public PDFAnnot annot;
        public float x;
        public float y;
        public bool bDefault;
    }

    public class _DFoxitPDFSDKEvents_OnAnnotLButtonUpEvent
    {
        public PDFAnnot annot;
    }

    public class _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEvent
    {
        public PDFAnnot annot;
        public bool bDefault;
    }

    public class _DFoxitPDFSDKEvents_OnAnnotRButtonDownEvent
    {
        public PDFAnnot annot;
    }

    public class _DFoxitPDFSDKEvents_OnTextHyperLinkEvent
    {
        public bool cancel;
    }

    public delegate void _DFoxitPDFSDKEvents_OnClickEventHandler(object sender, _DFoxitPDFSDKEvents_OnClickEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnDbClickEventHandler(object sender, _DFoxitPDFSDKEvents_OnDbClickEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnErrorOccuredEventHandler(object sender, _DFoxitPDFSDKEvents_OnErrorOccuredEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotCreatedEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotCreatedEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotDeletedEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotDeletedEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotModifiedEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotModifiedEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotLButtonDownEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotLButtonDownEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotLButtonUpEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotLButtonUpEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnAnnotRButtonDownEventHandler(object sender, _DFoxitPDFSDKEvents_OnAnnotRButtonDownEvent e);

    public delegate void _DFoxitPDFSDKEvents_OnTextHyperLinkEventHandler(object sender, _DFoxitPDFSDKEvents_OnTextHyperLinkEvent e);
}
