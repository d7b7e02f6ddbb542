using SELMELIO.Models;
using SELMELIO.Windows;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace IxneRix
{
  public partial class TextBookDownloadTreeViewControl : 
    UserControl,
    IComponentConnector,
    IStyleConnector
  {
    private bool isNewFlag = false;
    private double mselectedSize = 0.0;
    public static readonly DependencyProperty SelectCountProperty = DependencyProperty.Register(nameof (SelectCount), typeof (int), typeof (TextBookDownloadTreeViewControl), new PropertyMetadata((object) 0));
    public static readonly DependencyProperty SelectedSizeProperty = DependencyProperty.Register(nameof (SelectedSize), typeof (string), typeof (TextBookDownloadTreeViewControl), new PropertyMetadata((object) ""));
    private ObservableCollection<ChaptersModel> tvList = new ObservableCollection<ChaptersModel>();
    private string mTbId;
    internal TextBookDownloadTreeViewControl root;
    internal TreeView mDownListTree;
    private bool _contentLoaded;

    public event RoutedEventHandler BtnDownloadClick;

    public int SelectCount
    {
      get => (int) this.GetValue(TextBookDownloadTreeViewControl.SelectCountProperty);
      set => this.SetValue(TextBookDownloadTreeViewControl.SelectCountProperty, (object) value);
    }

    public string SelectedSize
    {
      get => (string) this.GetValue(TextBookDownloadTreeViewControl.SelectedSizeProperty);
      set => this.SetValue(TextBookDownloadTreeViewControl.SelectedSizeProperty, (object) value);
    }

    public ObservableCollection<ChaptersModel> TvList
    {
      get => this.tvList;
      set => this.tvList = value;
    }

    public TextBookDownloadTreeViewControl() => this.InitializeComponent();

    public void InitData(string tdId, ChaptersModelList sortedContentChapters)
    {
      this.mTbId = tdId;
      foreach (ChaptersModel chaptersModel in (Collection<ChaptersModel>) sortedContentChapters)
      {
        if (string.IsNullOrEmpty(chaptersModel.PId) || chaptersModel.PId == "0")
        {
          this.ForeachPropertyNode(sortedContentChapters, chaptersModel, chaptersModel.ID);
          ((Collection<ChaptersModel>) this.TvList).Add(chaptersModel);
        }
      }
      this.DataContext = (object) this.TvList;
    }

    internal void SetEnableState(ChaptersModelList sortedContentChapters)
    {
      if (sortedContentChapters == null || ((Collection<ChaptersModel>) sortedContentChapters).Count == 0)
        return;
      foreach (ChaptersModel chaptersModel in (Collection<ChaptersModel>) sortedContentChapters)
      {
        if (chaptersModel.SubChaptersList != null)
          this.SetEnableState(chaptersModel.SubChaptersList);
        bool? isChecked = chaptersModel.IsChecked;
        if (isChecked.GetValueOrDefault() & isChecked.HasValue)
          chaptersModel.IsEnabled = false;
      }
    }

    private void ForeachPropertyNode(
      ObservableCollection<ChaptersModel> list,
      ChaptersModel node,
      string id)
    {
      List<ChaptersModel> list1 = ((IEnumerable<ChaptersModel>) list).Where<ChaptersModel>((Func<ChaptersModel, bool>) (x => x.PId == id)).ToList<ChaptersModel>();
      if (list1.Count < 0)
        return;
      foreach (ChaptersModel chaptersModel in list1)
      {
        chaptersModel.ParentChapter = node;
        this.ForeachPropertyNode(list, chaptersModel, chaptersModel.ID);
      }
    }

    public void SumSelectNodesCount(ChaptersModel CurrentNode)
    {
      if (CurrentNode.SubChaptersList == null)
        return;
      bool? isChecked;
      int num;
      if (CurrentNode.IsEnabled)
      {
        isChecked = CurrentNode.IsChecked;
        num = isChecked.GetValueOrDefault() ? 1 : 0;
      }
      else
        num = 0;
      if (num != 0 || !CurrentNode.IsChecked.HasValue)
        ++this.SelectCount;
      foreach (ChaptersModel chaptersModel in (Collection<ChaptersModel>) CurrentNode.SubChaptersList)
      {
        if (chaptersModel.SubChaptersList != null)
          this.SumSelectNodesCount(chaptersModel);
      }
    }

    public void SumSelectedNodesSize(ChaptersModel CurrentNode)
    {
      if (CurrentNode == null)
        return;
      int num;
      if (CurrentNode.IsEnabled)
      {
        bool? isChecked = CurrentNode.IsChecked;
        bool flag = true;
        num = !(isChecked.GetValueOrDefault() == flag & isChecked.HasValue) ? 0 : 1;
      }
      else
        num = 0;
      if (num != 0)
        this.mselectedSize += Convert.ToDouble(CurrentNode.TotalSize);
      if (CurrentNode.SubChaptersList == null || ((Collection<ChaptersModel>) CurrentNode.SubChaptersList).Count <= 0)
        return;
      foreach (ChaptersModel CurrentNode1 in (Collection<ChaptersModel>) CurrentNode.SubChaptersList)
        this.SumSelectedNodesSize(CurrentNode1);
    }

    private void mNodeTitle_Click(object sender, RoutedEventArgs e) => this.CalculateSelectitem();

    public void CalculateSelectitem()
    {
      this.SelectCount = 0;
      this.mselectedSize = 0.0;
      foreach (ChaptersModel CurrentNode in (Collection<ChaptersModel>) this.TvList)
      {
        this.SumSelectNodesCount(CurrentNode);
        this.SumSelectedNodesSize(CurrentNode);
      }
      if (this.mselectedSize < 1024.0 && this.mselectedSize > 0.0)
        this.SelectedSize = this.mselectedSize.ToString("0.00") + "B";
      else if (this.mselectedSize >= 1024.0 && this.mselectedSize < 1048576.0)
        this.SelectedSize = (this.mselectedSize / 1024.0).ToString("0.00") + "KB";
      else
        this.SelectedSize = (this.mselectedSize / 1024.0 / 1024.0).ToString("0.00") + "MB";
    }

    private void btnDownload_Click(object sender, RoutedEventArgs e)
    {
      if (this.SelectCount == 0)
      {
        CustomMessageBox.Info("请先选择要下载的章节！", "确定", "", (Window) null);
        return;
      }
      RoutedEventHandler btnDownloadClick = this.BtnDownloadClick;
      if (btnDownloadClick == null)
        return;
      btnDownloadClick((object) sender, e);
    }

    private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      TreeViewItem target = TextBookDownloadTreeViewControl.VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
      if (target == null)
        return;
      target.Focus();
      e.Handled = true;
    }

    private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
    {
      while (source != null && source.GetType() != typeof (T))
        source = VisualTreeHelper.GetParent(source);
      return source;
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Application.LoadComponent((object) this, new Uri("/tortero;component/lantevan/textbookdownloadtreeviewcontrol.xaml", UriKind.Relative));
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          this.root = (TextBookDownloadTreeViewControl) target;
          this.root.ManipulationBoundaryFeedback += new EventHandler<ManipulationBoundaryFeedbackEventArgs>(this.root_ManipulationBoundaryFeedback);
          break;
        case 2:
          this.mDownListTree = (TreeView) target;
          break;
        case 5:
          ((ButtonBase) target).Click += new RoutedEventHandler(this.btnDownload_Click);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }

    private void root_ManipulationBoundaryFeedback(
      object sender,
      ManipulationBoundaryFeedbackEventArgs e)
    {
      e.Handled = true;
    }
  }
}
