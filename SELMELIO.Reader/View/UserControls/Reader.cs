using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using AxFoxitPDFSDKProLib;
using FoxitPDFSDKProLib;
using SELMELIO.Reader.Wrapper;
using Forms = System.Windows.Forms;

namespace SELMELIO.Reader.View.UserControls
{
    /// <summary>
    /// 教材阅读器：承载 Foxit PDF SDK 控件的 WPF 控件。维护页面列表（含插入的空白页）、单/双页分版和缩放（PageLayout）、
    /// 批注工具，并触发阅读器事件
    /// </summary>
    public class Reader : UserControl
    {
        public const string HandTool = "Hand Tool";

        private readonly WindowsFormsHost host = new WindowsFormsHost();
        private readonly PageLayout layout = new PageLayout();
        private readonly Dictionary<int, PDFPageAnnots> blankPageAnnots = new Dictionary<int, PDFPageAnnots>();
        private AxFoxitPDFSDK sdk;
        private string filePath;
        private string curTool = HandTool;
        private bool readOnly;
        private PDFAnnot focusedAnnot;
        private int focusedAnnotPage = -1;
        private IList auditResources;

        public event SELMELIO.Utilities.EventHandler<string> OnDocumentOpen;
        public event SELMELIO.Utilities.EventHandler<string> OnDocumentClose;
        public event EventHandler OnZoomChanged;
        public event _DFoxitPDFSDKEvents_OnClickEventHandler OnClick;
        public event _DFoxitPDFSDKEvents_OnDbClickEventHandler OnDbClick;
        public event _DFoxitPDFSDKEvents_OnErrorOccuredEventHandler OnErrorOccured;
        public event _DFoxitPDFSDKEvents_OnAnnotCreatedEventHandler OnAnnotCreated;
        public event _DFoxitPDFSDKEvents_OnAnnotDeletedEventHandler OnAnnotDeleted;
        public event _DFoxitPDFSDKEvents_OnAnnotModifiedEventHandler OnAnnotModified;
        public event _DFoxitPDFSDKEvents_OnAnnotLButtonDownEventHandler OnAnnotLButtonDown;
        public event _DFoxitPDFSDKEvents_OnAnnotLButtonUpEventHandler OnAnnotLButtonUp;
        public event _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEventHandler OnAnnotLButtonDbClick;
        public event _DFoxitPDFSDKEvents_OnAnnotRButtonDownEventHandler OnAnnotRButtonDown;
        public event _DFoxitPDFSDKEvents_OnTextHyperLinkEventHandler OnTextHyperLink;
        public event Forms.PreviewKeyDownEventHandler SDKPreviewKeyDown;
        public event EventHandler<FoxitMouseEventArgs> OnReaderMouseDown;
        public event EventHandler<FoxitMouseEventArgs> OnReaderMouseMove;
        public event EventHandler<FoxitDrawEventArgs> OnReaderDraw;
#pragma warning disable CS0067 // 触摸输入以 WM_TOUCH 传来，承载的替身控件未注册接收
        public event EventHandler<FoxitTouchEventArgs> OnReaderTouchDown;
        public event EventHandler<FoxitTouchEventArgs> OnReaderTouchMove;
        public event EventHandler<FoxitTouchEventArgs> OnReaderTouchUp;
#pragma warning restore CS0067

        public Reader()
        {
            Content = host;
            CreateSdk();
        }

        #region document

        public int CurLeftPage => layout.CurLeftPage;

        public int SinglePageWidth => (int)layout.PageSize(layout.CurLeftPage).Width;

        public int SinglePageHeight => (int)layout.PageSize(layout.CurLeftPage).Height;

        /// <summary>
        /// 关闭文档并释放 SDK 控件，InitPdfSDK 会新建一个
        /// </summary>
        public void ResetPdfSDK()
        {
            ClosePdfFile();
            host.Child = null;
            sdk?.Dispose();
            sdk = null;
            curTool = HandTool;
        }

        /// <param name="readOnly">true：只有手形工具，不能绘制批注</param>
        public void InitPdfSDK(bool readOnly)
        {
            this.readOnly = readOnly;
            if (sdk == null)
            {
                CreateSdk();
            }
        }

        public bool OpenFile(string path, string password)
        {
            filePath = path;
            return sdk.OpenFile(path, password);
        }

        public bool OpenBuffer(byte[] buffer, int length, string password)
        {
            filePath = null;
            return sdk.OpenBuffer(buffer, length, password);
        }

        public void ClosePdfFile()
        {
            sdk?.CloseFile();
        }

        public string GetFilePath() => filePath;

        // 替身不写文档：不能设置密码，也不保存
        public bool SetUserPassword(string password) => false;

        public bool Save() => false;

        public int GetPDFPageCount() => layout.PageCount;

        public float GetPageWidth(int pageIndex) => layout.PageSize(pageIndex).Width;

        public float GetPageHeight(int pageIndex) => layout.PageSize(pageIndex).Height;

        /// <summary>
        /// 页面框（页面坐标，原点在左下角）；此处裁剪框等于媒体框
        /// </summary>
        public RectangleF GetPageRectangle(int pageIndex) => new RectangleF(PointF.Empty, layout.PageSize(pageIndex));

        public RectangleF GetPageBoxRectangle(int pageIndex, string boxName) => GetPageRectangle(pageIndex);

        public bool InsertNewPage(int pageIndex, int width, int height)
        {
            blankPageAnnots.Clear();
            return layout.InsertBlankPage(pageIndex, width, height);
        }

        #endregion

        #region paging and zoom

        public bool IsDoubleSheet() => layout.IsDouble;

        public void SetDoubleSheet() => SetSheet(true);

        public void SetSingeSheet() => SetSheet(false);

        public int GetCurPageIndnex() => layout.CurLeftPage;

        public bool GoToPage(int pageIndex) => Show(layout.GoTo(pageIndex));

        public bool GoToNextPage() => Show(layout.Next());

        public bool GoToPrevPage() => Show(layout.Prev());

        // 视图不滚动：页面从顶部显示
        public bool GoToPagePos(int pageIndex, float x, float y) => GoToPage(pageIndex);

        public int GetZoomLevel() => layout.Zoom;

        public void SetZoom(int zoom)
        {
            if (zoom <= 0)
            {
                return;
            }
            layout.Zoom = zoom;
            sdk.SetZoomLevel(zoom);
            PerfReaderDraw();
        }

        public void ZoomAuto() => SetZoom(layout.FitZoom());

        #endregion

        #region coordinates

        public bool ConvertPageCoordToClientCoord(int pageIndex, Point pagePoint, ref int x, ref int y)
        {
            if (!layout.IsShown(pageIndex))
            {
                return false;
            }
            var client = layout.PageToClient(pageIndex, pagePoint);
            x = (int)Math.Round(client.X);
            y = (int)Math.Round(client.Y);
            return true;
        }

        public Point PointToScreen(Point clientPoint) => sdk.PointToScreen(clientPoint);

        /// <summary>
        /// SDK 控件客户区点在屏幕上的位置（WPF 单位）
        /// </summary>
        public System.Windows.Point PointToScreenEx(Point clientPoint)
        {
            var screen = sdk.PointToScreen(clientPoint);
            var source = System.Windows.PresentationSource.FromVisual(this);
            var point = new System.Windows.Point(screen.X, screen.Y);
            return source?.CompositionTarget == null ? point : source.CompositionTarget.TransformFromDevice.Transform(point);
        }

        public PointF ScreenPointToPagePoint(int screenX, int screenY, ref int pageIndex)
        {
            var client = sdk.PointToClient(new Point(screenX, screenY));
            layout.HitPage(client, out pageIndex, out var page);
            return page;
        }

        public bool GetPageMousePoint(ref PointF pagePoint, ref int pageIndex)
        {
            bool hit = layout.HitPage(sdk.PointToClient(Forms.Control.MousePosition), out var index, out var page);
            if (hit)
            {
                pagePoint = page;
                pageIndex = index;
            }
            return hit;
        }

        #endregion

        #region tools

        public string GetCurTool() => curTool;

        public void SetCurTool(string tool)
        {
            curTool = readOnly ? HandTool : tool;
        }

        public void SetHandTool() => SetCurTool(HandTool);

        public void SetPencilTool() => SetCurTool("Pencil Tool");

        public void SetImageTool() => SetCurTool("Image Tool");

        public void SetRubberTool() => SetCurTool("Rubber Tool");

        public void SetLineTool() => SetCurTool("Line Tool");

        public void SetSquigglyTool() => SetCurTool("Squiggly Tool");

        /// <summary>
        /// 之后绘制的批注属性（"Type=Ink,Thickness=…,Color=…,Opacity=…"）
        /// </summary>
        public string AnnotDefaultProperties { get; private set; }

        public void SetAnnotDefaultProperties(string properties) => AnnotDefaultProperties = properties;

        public void ChangePencilToolCursor(string cursorFile)
        {
            if (File.Exists(cursorFile))
            {
                sdk.Cursor = new Forms.Cursor(cursorFile);
            }
        }

        /// <summary>
        /// 是否绘制批注；渲染页面图片时为 false
        /// </summary>
        public bool DrawAnnots { get; private set; } = true;

        public void SetBDrawAnnot(bool draw)
        {
            DrawAnnots = draw;
            sdk.Invalidate();
        }

        public void SetPDFFocus() => sdk.Focus();

        public void Refresh() => sdk.Refresh();

        public void Invalidate() => sdk.Invalidate();

        public void Invoke(Action action)
        {
            if (sdk.InvokeRequired)
            {
                sdk.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public string GetSelectedText() => string.Empty;

        #endregion

        #region annotations

        public PDFPageAnnots GetPageAnnots(int pageIndex)
        {
            int source = layout.SourcePage(pageIndex);
            if (source >= 0)
            {
                return sdk.GetPageAnnots(source);
            }
            if (pageIndex < 0 || pageIndex >= layout.PageCount)
            {
                return null;
            }
            if (!blankPageAnnots.TryGetValue(pageIndex, out var annots))
            {
                blankPageAnnots[pageIndex] = annots = new PDFPageAnnots();
            }
            return annots;
        }

        public PDFAnnot AddImageAnnot(string imagePath, float left, float top, float right, float bottom, string contents, int pageIndex, string name = null)
        {
            var annots = GetPageAnnots(pageIndex);
            if (annots == null)
            {
                return null;
            }
            var annot = annots.AddAnnot(null, "Image", left, top, right, bottom);
            annot.SetIcon(imagePath);
            annot.SetContents(contents);
            annot.Name = name;
            OnAnnotCreated?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotCreatedEvent { pageIndex = pageIndex, annotIndex = annots.GetAnnotIndex(annot) });
            sdk.Invalidate();
            return annot;
        }

        public void DelAnnot(int pageIndex, PDFAnnot annot)
        {
            var annots = GetPageAnnots(pageIndex);
            if (annots == null || annot == null || annots.GetAnnotIndex(annot) < 0)
            {
                return;
            }
            annots.RemoveAnnot(annot);
            if (annot == focusedAnnot)
            {
                focusedAnnot = null;
                focusedAnnotPage = -1;
            }
            OnAnnotDeleted?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotDeletedEvent());
            sdk.Invalidate();
        }

        /// <summary>
        /// 删除页面中内容含该资源 id 的图片批注
        /// </summary>
        public bool DelImageAnnotByID(int pageIndex, string id)
        {
            var found = FindAnnots(pageIndex, a => a.GetSubType() == "Image" && (a.GetContents() ?? "").Contains(id));
            found.ForEach(a => DelAnnot(pageIndex, a));
            return found.Count > 0;
        }

        public void DelAnnotByPoint(int pageIndex, float x, float y)
        {
            FindAnnots(pageIndex, a => Contains(a, x, y)).ForEach(a => DelAnnot(pageIndex, a));
        }

        public void DelAnnotByContainPoint(List<string> subTypes, int pageIndex, float x, float y)
        {
            FindAnnots(pageIndex, a => subTypes.Contains(a.GetSubType()) && Contains(a, x, y)).ForEach(a => DelAnnot(pageIndex, a));
        }

        public int GetFocusedAnnotPageIdx() => focusedAnnotPage;

        public int GetFocusedAnnotIndex() => focusedAnnot == null ? -1 : GetPageAnnots(focusedAnnotPage)?.GetAnnotIndex(focusedAnnot) ?? -1;

        /// <summary>
        /// 结束移动批注：取得矩形（页面坐标，Y 为其底边）
        /// </summary>
        public void DoAnnotActionPointerEnd(int pageIndex, int annotIndex, RectangleF rect)
        {
            var annot = GetPageAnnots(pageIndex)?.GetAnnot(annotIndex);
            if (annot == null)
            {
                return;
            }
            annot.SetRect(rect.Left, rect.Bottom, rect.Right, rect.Top);
            OnAnnotModified?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotModifiedEvent { pageIndex = pageIndex, annotIndex = annotIndex });
        }

        /// <summary>
        /// 保存审核中的资源；随后 SetResourceLocker 锁定所显示页面的批注
        /// </summary>
        public void SetResourcePropertyEx(IList resources) => auditResources = resources;

        public void SetResourceLocker()
        {
            if (auditResources == null || auditResources.Count == 0)
            {
                return;
            }
            for (int page = layout.CurLeftPage; page <= layout.CurLeftPage + 1; page++)
            {
                if (layout.IsShown(page))
                {
                    FindAnnots(page, a => true).ForEach(a => a.Locked = true);
                }
            }
        }

        public bool ImportAnnotsFromFDFFile(string path) => sdk.ImportAnnotsFromFDFFile(path);

        public bool ExportAnnotsToFDFFile(string path) => sdk.ExportAnnotsToFDFFile(path);

        // FDF 文件写明了每个批注所在页，所以单页的文件按整个文档的方式读取
        public bool ImportAnnotsFromFDFFileEx(int pageIndex, string path) => layout.SourcePage(pageIndex) >= 0 && sdk.ImportAnnotsFromFDFFile(path);

        public bool ExportAnnotsToFDFFileEx(int pageIndex, string path) => layout.SourcePage(pageIndex) >= 0 && sdk.ExportAnnotsToFDFFile(path);

        private List<PDFAnnot> FindAnnots(int pageIndex, Func<PDFAnnot, bool> match)
        {
            var annots = GetPageAnnots(pageIndex);
            var list = new List<PDFAnnot>();
            for (int i = 0; annots != null && i < annots.GetAnnotsCount(); i++)
            {
                var annot = annots.GetAnnot(i);
                if (match(annot))
                {
                    list.Add(annot);
                }
            }
            return list;
        }

        private static bool Contains(PDFAnnot annot, float x, float y)
        {
            return x >= annot.GetRectLeft() && x <= annot.GetRectRight() && y >= annot.GetRectBottom() && y <= annot.GetRectTop();
        }

        #endregion

        #region search

        public FindResult FindFileFirstEx(string path, string password, string text, bool matchCase, bool wholeWord)
        {
            return sdk.FindFileFirst(path, password, text, matchCase, wholeWord);
        }

        public FindResult FindFileNext() => sdk.FindFileNext();

        public bool GoToSearchResult(FindResult result)
        {
            if (result == null || !sdk.GoToSearchResult(result))
            {
                return false;
            }
            int source = result.GetFindPageNum();
            for (int i = 0; i < layout.PageCount; i++)
            {
                if (layout.SourcePage(i) == source)
                {
                    return GoToPage(i);
                }
            }
            return false;
        }

        // 替身不高亮查找到的文本，无需清除
        public void ClearDisplayPdfSearchResult()
        {
        }

        #endregion

        #region pictures

        /// <summary>
        /// 写出页面图片（替身不渲染内容：为页面大小的白页）
        /// </summary>
        public string ExportPdfToPng(int pageIndex, string folder) => ExportPdfToFlipPng(pageIndex, folder, 1f);

        public string ExportPdfToFlipPng(int pageIndex, string folder, float factor)
        {
            if (pageIndex < 0 || pageIndex >= layout.PageCount)
            {
                return null;
            }
            var size = layout.PageSize(pageIndex);
            return WritePng(Path.Combine(folder, pageIndex + ".png"), size.Width * factor, size.Height * factor);
        }

        public string ExportCurViewToPng(string folder, float factor)
        {
            return WritePng(Path.Combine(folder, "view_" + layout.CurLeftPage + ".png"), sdk.Width * factor, sdk.Height * factor);
        }

        private static string WritePng(string path, float width, float height)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new Bitmap(Math.Max(1, (int)width), Math.Max(1, (int)height)))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                }
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        #endregion

        #region SDK events

        /// <summary>
        /// 以视图中左页的可见部分触发 OnReaderDraw
        /// </summary>
        public void PerfReaderDraw()
        {
            if (layout.PageCount == 0)
            {
                return;
            }
            int page = layout.CurLeftPage;
            var size = layout.PageSize(page);
            var topLeft = layout.ClientToPage(page, PointF.Empty);
            var bottomRight = layout.ClientToPage(page, new PointF(sdk.Width, sdk.Height));
            OnReaderDraw?.Invoke(this, new FoxitDrawEventArgs
            {
                PageIndex = page,
                Left = topLeft.X,
                Top = topLeft.Y,
                Right = bottomRight.X,
                Bottom = bottomRight.Y,
                ActualPageWidth = (int)size.Width,
                ActualPageHeight = (int)size.Height
            });
        }

        private void CreateSdk()
        {
            sdk = new AxFoxitPDFSDK { Dock = Forms.DockStyle.Fill };
            sdk.OnDocumentOpen += (s, e) =>
            {
                layout.Reset(sdk.GetPageCount());
                blankPageAnnots.Clear();
                OnDocumentOpen?.Invoke(this, filePath);
            };
            sdk.OnDocumentClose += (s, e) =>
            {
                focusedAnnot = null;
                OnDocumentClose?.Invoke(this, filePath);
            };
            sdk.OnZoomChange += (s, e) => OnZoomChanged?.Invoke(this, EventArgs.Empty);
            sdk.OnClick += (s, e) => OnClick?.Invoke(this, e);
            sdk.OnDbClick += (s, e) => OnDbClick?.Invoke(this, e);
            sdk.OnErrorOccured += (s, e) => OnErrorOccured?.Invoke(this, e);
            sdk.OnAnnotCreated += (s, e) => OnAnnotCreated?.Invoke(this, e);
            sdk.OnAnnotDeleted += (s, e) => OnAnnotDeleted?.Invoke(this, e);
            sdk.OnAnnotModified += (s, e) => OnAnnotModified?.Invoke(this, e);
            sdk.OnAnnotLButtonDown += (s, e) => OnAnnotLButtonDown?.Invoke(this, e);
            sdk.OnAnnotLButtonUp += (s, e) => OnAnnotLButtonUp?.Invoke(this, e);
            sdk.OnAnnotLButtonDbClick += (s, e) => OnAnnotLButtonDbClick?.Invoke(this, e);
            sdk.OnAnnotRButtonDown += (s, e) => OnAnnotRButtonDown?.Invoke(this, e);
            sdk.OnTextHyperLink += (s, e) => OnTextHyperLink?.Invoke(this, e);
            sdk.PreviewKeyDown += (s, e) => SDKPreviewKeyDown?.Invoke(this, e);
            sdk.MouseDown += Sdk_MouseDown;
            sdk.MouseUp += Sdk_MouseUp;
            sdk.MouseMove += (s, e) => OnReaderMouseMove?.Invoke(this, MouseArgs(e));
            sdk.Resize += (s, e) =>
            {
                layout.ViewWidth = sdk.Width;
                layout.ViewHeight = sdk.Height;
            };
            host.Child = sdk;
        }

        /// <summary>
        /// 按下先交给 OnReaderMouseDown；未处理时，左键按在批注上则使其获得焦点并触发 OnAnnotLButtonDown，
        /// 右键则触发 OnAnnotRButtonDown
        /// </summary>
        private void Sdk_MouseDown(object sender, Forms.MouseEventArgs e)
        {
            var args = MouseArgs(e);
            OnReaderMouseDown?.Invoke(this, args);
            if (args.IsHandled || args.PageIndex < 0)
            {
                return;
            }
            var annot = FindAnnots(args.PageIndex, a => !a.Hidden && Contains(a, args.PagePos.X, args.PagePos.Y)).LastOrDefault();
            if (annot == null)
            {
                return;
            }
            focusedAnnot = annot;
            focusedAnnotPage = args.PageIndex;
            if (e.Button == Forms.MouseButtons.Right)
            {
                OnAnnotRButtonDown?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotRButtonDownEvent { annot = annot });
            }
            else if (e.Clicks > 1)
            {
                OnAnnotLButtonDbClick?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotLButtonDbClickEvent { annot = annot, bDefault = true });
            }
            else
            {
                OnAnnotLButtonDown?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotLButtonDownEvent { annot = annot, x = args.PagePos.X, y = args.PagePos.Y, bDefault = true });
            }
        }

        private void Sdk_MouseUp(object sender, Forms.MouseEventArgs e)
        {
            if (focusedAnnot != null && e.Button == Forms.MouseButtons.Left)
            {
                OnAnnotLButtonUp?.Invoke(this, new _DFoxitPDFSDKEvents_OnAnnotLButtonUpEvent { annot = focusedAnnot });
            }
        }

        private FoxitMouseEventArgs MouseArgs(Forms.MouseEventArgs e)
        {
            layout.HitPage(e.Location, out int index, out var page);
            return new FoxitMouseEventArgs { PageIndex = index, PagePos = page, ScreenPos = sdk.PointToScreen(e.Location), Clicks = e.Clicks };
        }

        private void SetSheet(bool isDouble)
        {
            layout.SetDouble(isDouble);
            Show(true);
        }

        private bool Show(bool moved)
        {
            if (moved)
            {
                int source = layout.SourcePage(layout.CurLeftPage);
                if (source >= 0)
                {
                    sdk.GoToPage(source);
                }
                sdk.Invalidate();
                PerfReaderDraw();
            }
            return moved;
        }

        #endregion
    }
}
