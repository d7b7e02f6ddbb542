using lanvoto.reader.View.Textbook;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace lanvoto.core.View.TextBookReader
{
    /// <summary>
    /// 教材阅读器：BaseBookReader 的子类，创建标题栏并把它的按钮接到阅读器的操作上
    /// </summary>
    public class TextBookReader : BaseBookReader
    {
        private ReaderOperatorBar mOperatorBar;

        /// <summary>
        /// 标题栏：缩放、画笔、笔记、截图、聚光灯、同步、导入导出
        /// </summary>
        protected override ContentControl CreateReaderTitleController()
        {
            mOperatorBar = new ReaderOperatorBar();
            mOperatorBar.OnZoomIn += Textbook_OnZoomIn;
            mOperatorBar.OnZoomOut += Textbook_OnZoomOut;
            mOperatorBar.OnChangePageLayout += (s, e) => Textbook_OnChangePageLayout();
            mOperatorBar.OnShowChapterList += Textbook_OnShowChapterList;
            mOperatorBar.OnSync += Textbook_OnSync;
            mOperatorBar.OnShowSyncList += Textbook_OnShowSyncList;
            mOperatorBar.OnCreateRes += Textbook_OnCreateRes;
            mOperatorBar.OnShowOrHideAnnots += (s, e) => Textbook_OnShowOrHideAnnots();
            mOperatorBar.OnShowOrHideHotZone += Textbook_OnShowOrHideHotZone;
            mOperatorBar.OnImport += (s, e) => Textbook_OnImportBookRes();
            mOperatorBar.OnExport += (s, e) => Textbook_OnExportBookRes();
            mOperatorBar.OnMinimize += TextbookOverlay_OnMinimize;
            mOperatorBar.OnExit += TextbookOverlay_OnExit;
            mOperatorBar.PaintBrushChanged += Textbook_SetPainBrushInfo;
            mOperatorBar.MenuClicked += type => Textbook_MenueOperatorClick(mOperatorBar, type);
            return mOperatorBar;
        }

        /// <summary>
        /// 资源未下载提示框：居中显示在阅读器上，点击别处关闭
        /// </summary>
        public void InitNotDownloadResPop(Popup pop)
        {
            if (pop == null)
            {
                return;
            }
            pop.PlacementTarget = this;
            pop.Placement = PlacementMode.Center;
            pop.StaysOpen = false;
        }

        /// <summary>
        /// 去下载：关闭提示，打开下载列表
        /// </summary>
        protected override void btnGotoDownload_Click(object sender, RoutedEventArgs e)
        {
            ResNotDownloadPop.IsOpen = false;
            Textbook_OnShowSyncList(sender, e);
        }

        /// <summary>
        /// 取消：关闭提示
        /// </summary>
        protected override void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ResNotDownloadPop.IsOpen = false;
        }
    }
}
