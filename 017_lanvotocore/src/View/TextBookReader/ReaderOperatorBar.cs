using SELMELIO.Controls.Enums;
using SELMELIO.Enums;
using System;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.core.View.TextBookReader
{
    /// <summary>
    /// 阅读器标题栏：缩放、画笔、笔记、截图、聚光灯、同步、导入导出等按钮，点击时发出对应事件
    /// </summary>
    public class ReaderOperatorBar : ContentControl
    {
        public event EventHandler OnZoomIn;
        public event EventHandler OnZoomOut;
        public event EventHandler OnChangePageLayout;
        public event EventHandler OnShowChapterList;
        public event EventHandler OnSync;
        public event EventHandler OnShowSyncList;
        public event EventHandler OnCreateRes;
        public event EventHandler OnShowOrHideAnnots;
        public event EventHandler OnShowOrHideHotZone;
        public event EventHandler OnImport;
        public event EventHandler OnExport;
        public event EventHandler OnMinimize;
        public event EventHandler OnExit;
        public event Action<PaintBrushInfo> PaintBrushChanged;
        public event Action<OperatorMenueType> MenuClicked;

        private readonly StackPanel mPanel = new StackPanel { Orientation = Orientation.Horizontal };

        public ReaderOperatorBar()
        {
            Add("放大", () => OnZoomIn?.Invoke(this, EventArgs.Empty));
            Add("缩小", () => OnZoomOut?.Invoke(this, EventArgs.Empty));
            Add("单双页", () => OnChangePageLayout?.Invoke(this, EventArgs.Empty));
            Add("目录", () => OnShowChapterList?.Invoke(this, EventArgs.Empty));
            Add("画笔", () => Brush(PaintBrushType.画笔, SelectType.None));
            Add("荧光笔", () => Brush(PaintBrushType.荧光笔, SelectType.Highlight));
            Add("橡皮", () => Brush(PaintBrushType.画笔, SelectType.橡皮));
            Add("清空", () => Brush(PaintBrushType.画笔, SelectType.清空));
            Add("退出编辑", () => PaintBrushChanged?.Invoke(new PaintBrushInfo { ExitEdite = true }));
            foreach (OperatorMenueType type in Enum.GetValues(typeof(OperatorMenueType)))
            {
                OperatorMenueType t = type;
                Add(t.ToString(), () => MenuClicked?.Invoke(t));
            }
            Add("新建资源", () => OnCreateRes?.Invoke(this, EventArgs.Empty));
            Add("同步", () => OnSync?.Invoke(this, EventArgs.Empty));
            Add("同步列表", () => OnShowSyncList?.Invoke(this, EventArgs.Empty));
            Add("资源显隐", () => OnShowOrHideAnnots?.Invoke(this, EventArgs.Empty));
            Add("热区显隐", () => OnShowOrHideHotZone?.Invoke(this, EventArgs.Empty));
            Add("导入", () => OnImport?.Invoke(this, EventArgs.Empty));
            Add("导出", () => OnExport?.Invoke(this, EventArgs.Empty));
            Add("最小化", () => OnMinimize?.Invoke(this, EventArgs.Empty));
            Add("关闭", () => OnExit?.Invoke(this, EventArgs.Empty));
            Content = mPanel;
        }

        private void Brush(PaintBrushType brushType, SelectType selectType)
        {
            PaintBrushChanged?.Invoke(new PaintBrushInfo
            {
                PaintBrushType = brushType,
                SelectType = selectType,
                BrushesType = BrushesType.中,
                PencilColorType = StrokeColorType.红色,
                HighlightColorType = StrokeColorType.黄色
            });
        }

        private void Add(string text, Action click)
        {
            var btn = new Button { Content = text, Margin = new Thickness(2) };
            btn.Click += (s, e) => click();
            mPanel.Children.Add(btn);
        }
    }
}
