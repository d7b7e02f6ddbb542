using lanvoto.reader.View.Textbook;
using lanvoto.reader.View.UserControls;
using SELMELIO.Controls.Enums;
using SELMELIO.Enums;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace lanvoto.core.View.TextBookReader
{
    /// <summary>
    /// 教材阅读器：BaseBookReader 的子类，创建标题栏和页面操作盘并把它们接到阅读器的操作上
    /// </summary>
    public class TextBookReader : BaseBookReader
    {
        // 当前画笔：各子菜单项只改其中一项
        private readonly PaintBrushInfo mPaintBrush = new PaintBrushInfo { BrushesType = BrushesType.中, PencilColorType = StrokeColorType.红色, HighlightColorType = StrokeColorType.黄色 };

        // 画笔的直线/曲线
        private SelectType mPencilSelectType = SelectType.None;

        /// <summary>
        /// 标题栏：目录、缩放、单双页、新建资源、同步、同步列表、资源和热区显隐
        /// </summary>
        protected override ContentControl CreateReaderTitleController()
        {
            TextbookToolBar toolBar = new TextbookToolBar();
            toolBar.OnShowChapterList += Textbook_OnShowChapterList;
            toolBar.OnZoomIn += Textbook_OnZoomIn;
            toolBar.OnZoomOut += Textbook_OnZoomOut;
            toolBar.OnCreateRes += Textbook_OnCreateRes;
            toolBar.OnChangePageLayout += (s, e) => Textbook_OnChangePageLayout();
            toolBar.OnShowSyncList += Textbook_OnShowSyncList;
            toolBar.OnSync += Textbook_OnSync;
            toolBar.OnShowOrHideAnnots += (s, e) => Textbook_OnShowOrHideAnnots();
            toolBar.OnShowOrHideHotZone += Textbook_OnShowOrHideHotZone;
            return toolBar;
        }

        /// <summary>
        /// 页面操作盘：画笔、荧光笔、橡皮、图钉、截图、书签、聚光灯和 logo
        /// </summary>
        protected override ContentControl CreateTextbookController()
        {
            TextbookOperator textbookOperator = new TextbookOperator();
            textbookOperator.PencilMenuClicked += type => SetPaintBrush(PaintBrushType.画笔, type);
            textbookOperator.HighlightMenuClicked += type => SetPaintBrush(PaintBrushType.荧光笔, type);
            textbookOperator.EraserMenuClicked += type => SetPaintBrush(mPaintBrush.PaintBrushType, type);
            textbookOperator.PushpinMenuClicked += type =>
            {
                // 图钉主菜单只展开子菜单
                if (type != MainMenusTypes.PushpinType)
                    Textbook_MenueOperatorClick(textbookOperator, type == MainMenusTypes.PushpinInputType ? OperatorMenueType.NoteInput : OperatorMenueType.NoteList);
            };
            textbookOperator.CaptureMenuClicked += () => Textbook_MenueOperatorClick(textbookOperator, OperatorMenueType.Screenshot);
            textbookOperator.BookMarkMenuClicked += () => Textbook_MenueOperatorClick(textbookOperator, OperatorMenueType.BookMark);
            textbookOperator.SpotlightMenuClicked += () => Textbook_MenueOperatorClick(textbookOperator, OperatorMenueType.Spotlight);
            textbookOperator.LogoClicked += () => Textbook_MenueOperatorClick(textbookOperator, OperatorMenueType.Logo);
            return textbookOperator;
        }

        /// <summary>
        /// 把画笔/荧光笔/橡皮菜单项记入当前画笔，交给阅读器
        /// </summary>
        private void SetPaintBrush(PaintBrushType brushType, MainMenusTypes type)
        {
            switch (type)
            {
                case MainMenusTypes.PencilColorRed: mPaintBrush.PencilColorType = StrokeColorType.红色; break;
                case MainMenusTypes.PencilColorYellow: mPaintBrush.PencilColorType = StrokeColorType.黄色; break;
                case MainMenusTypes.PencilColorBlue: mPaintBrush.PencilColorType = StrokeColorType.蓝色; break;
                case MainMenusTypes.PencilColorBlack: mPaintBrush.PencilColorType = StrokeColorType.黑色; break;
                case MainMenusTypes.PencilWidth3: mPaintBrush.BrushesType = BrushesType.细; break;
                case MainMenusTypes.PencilWidth6: mPaintBrush.BrushesType = BrushesType.中; break;
                case MainMenusTypes.PencilWidth10: mPaintBrush.BrushesType = BrushesType.粗; break;
                case MainMenusTypes.PencilLine: mPencilSelectType = SelectType.划线; break;
                case MainMenusTypes.PencilCurve: mPencilSelectType = SelectType.None; break;
                case MainMenusTypes.HighlightColorYellow: mPaintBrush.HighlightColorType = StrokeColorType.黄色; break;
                case MainMenusTypes.HighlightColorGreen: mPaintBrush.HighlightColorType = StrokeColorType.绿色; break;
                case MainMenusTypes.HighlightColorBlue: mPaintBrush.HighlightColorType = StrokeColorType.蓝色; break;
                // 颜色表里没有粉色，取最近的红色
                case MainMenusTypes.HighlightColorPink: mPaintBrush.HighlightColorType = StrokeColorType.红色; break;
            }
            mPaintBrush.PaintBrushType = brushType;
            mPaintBrush.SelectType = type == MainMenusTypes.EraserType ? SelectType.橡皮
                : type == MainMenusTypes.ClearType ? SelectType.清空
                : brushType == PaintBrushType.荧光笔 ? SelectType.Highlight : mPencilSelectType;
            Textbook_SetPainBrushInfo(mPaintBrush);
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
