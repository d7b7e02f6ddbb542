/*
 * Window hosting the image editor: loading runs the view model's LoadedCommand, and the
 * multi-image button hides the window and activates its owner instead of closing it.
 */
using System.Windows;

namespace WELDEDEX.TeacherBoard.CommonUI.Views;

/// <summary>
///     ImageEditWindow.xaml 的交互逻辑
/// </summary>
public partial class ImageEditWindow : Window
{
    public ImageEditWindow()
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        (DataContext as ViewModels.ImageEditWindowViewModel)?.LoadedCommand.Execute(e);
    }

    private void MultiImageButton_Click(object sender, RoutedEventArgs e)
    {
        Owner?.Activate();
        Hide();
    }
}
