/*
 * Defines a WPF user control for a book's detail view, plus an EventArgs type that carries a book
 * id string. The control's constructor loads its XAML-defined content, creates a detail view model
 * and a center view model, and sets the detail one as DataContext so XAML bindings resolve against
 * it. Private event handlers and shared state make up the rest of the class.
 */
namespace lanvoto.books.View.UserControls
{
  using SELMELIO.Configuration;
  using SELMELIO.Controls;
  using SELMELIO.DataAnalytics;
  using SELMELIO.Enums;
  using SELMELIO.HttpProxy;
  using SELMELIO.LocalDB;
  using SELMELIO.Logs;
  using SELMELIO.Models;
  using SELMELIO.Threading;
  using SELMELIO.Utilities;
  using lanvoto.books.ViewModel;
  using lanvoto.models;
  using lanvoto.reader;
  using lanvoto.utility;
  using System;
  using System.Runtime.CompilerServices;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Threading;

  /// <summary>
  /// Carries a single book id to handlers; the id is stored exactly as passed, null included.
  /// </summary>
  public class ActiveHandlerEventArgs : EventArgs
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ActiveHandlerEventArgs(string bookId)
    {
      this.BookId = bookId;
    }

    public string BookId
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
      // The public setter lets any holder of the args replace the id after construction.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }
  }

  /// <summary>
  /// BookDetailUserControl.xaml 的交互逻辑
  /// </summary>
  public partial class BookDetailUserControl : UserControl
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BookDetailUserControl()
    {
      // Builds the XAML element tree so that named elements exist before the view models and
      // DataContext are assigned.
      this.InitializeComponent();
      this.bookDetailViewModel = new BookDetailViewModel();
      this.BookCenterViewModel = new BookCenterViewModel();
      // Child elements inherit this DataContext, so their bindings resolve against the detail view
      // model; the center view model is reachable only through the property in code.
      this.DataContext = this.bookDetailViewModel;
    }

    #region ViewModel
    private BookDetailViewModel bookDetailViewModel;
    private BookCenterViewModel bookCenterViewModel;
    /// <summary>
    /// Internal, so other types in this assembly can read or replace the instance.
    /// </summary>
    internal BookCenterViewModel BookCenterViewModel
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }
    #endregion
    /// <summary>
    /// Starts null; a DispatcherTimer raises Tick on the UI dispatcher thread.
    /// </summary>
    DispatcherTimer timer;

    #region event

    // 当控件显示的时候
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BookDetailUserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }


    #region 内部方法
    /// <summary>
    /// Static, so every instance shares one lock object, and locking on it serializes code across
    /// all instances.
    /// </summary>
    private static object lockerChange = new object();
    // 改变选中
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ChangeSelectImage(object sender, EventArgs e)
    {
    }

    // 点击返回
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void btn_return_Click(object sender, RoutedEventArgs e)
    {
    }

    // 点击放大图片
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    // 下载
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void textblockDownload_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    // 分章节下载
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void textblockDownloadbyChapter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void BtnSelectChapters_Click(object sender, RoutedEventArgs e)
    {
    }

    // 激活
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void btnActive_Click(object sender, RoutedEventArgs e)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }
    #endregion

    #endregion
  }
}
