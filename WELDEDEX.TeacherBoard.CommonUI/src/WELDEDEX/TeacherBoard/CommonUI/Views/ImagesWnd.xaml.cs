/*
 * Shows a list of image files as a thumbnail grid and opens one shared ImageEditWindow on the cell
 * that is clicked. When the editor is hidden, paths it reports as edited replace the originals,
 * the grid is rebuilt, and the old files are deleted. Closing the window releases the thumbnails
 * and deletes the first listed directory whose path contains "temp". UpdateImages has to run
 * before ShowImage or closing, since both read Images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prism.Ioc;
using WELDEDEX.TeacherBoard.CommonUI.UI;
using WELDEDEX.TeacherBoard.CommonUI.ViewModels;
using Point = System.Windows.Point;

namespace WELDEDEX.TeacherBoard.CommonUI.Views;
/// <summary>
/// ImagesWnd.xaml 的交互逻辑
/// </summary>
public partial class ImagesWnd : Window
{
    public List<string> Images { get; set; }
    IContainerExtension _container;
    public ImageEditWindow ImageEditWnd { get; private set; }
    public ImagesWnd(IContainerExtension container)
    {
        InitializeComponent();
        this._container = container;
        this.Closed += ImagesWnd_Closed;
        
    }

    /// <summary>
    /// An editor whose Owner was set by ShowImage closes along with this window, so only an editor
    /// that was never shown is closed here. Only the first entry whose directory contains "temp" is
    /// deleted, recursively, and then the loop stops; errors on any entry are ignored.
    /// </summary>
    private void ImagesWnd_Closed(object sender, EventArgs e)
    {
        if (ImageEditWnd != null && ImageEditWnd.Owner == null)
        {
            ImageEditWnd.Close();
        }
        ClearImage();
        gridformImages.Children.Clear();
        for (int i = 0; i < Images.Count; i++)
        {
            try
            {
                string key = Images[i];
                if (!string.IsNullOrWhiteSpace(key))
                {
                    var dir = Path.GetDirectoryName(key);
                    if (dir.Contains("temp"))
                    {
                        Directory.Delete(dir,true);
                        break;
                    }
                }                
            }
            catch (Exception ex)
            { 
            }
        }
        GC.Collect();
    }

    /// <summary>
    /// Disposes each thumbnail's stream and detaches the image from its border; padding cells have
    /// no Child and are skipped.
    /// </summary>
    private void ClearImage()
    {
        try
        {
            foreach (var item in gridformImages.Children)
            {
                var border = item as Border;
                var img = border?.Child as Image;
                if (border != null && img != null)
                {
                    (img.Source as BitmapImage)?.StreamSource?.Dispose();
                    img.Source = null;
                    (border as Border).Child = null;
                    img = null;
                }
            }
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// In the UniformGrid, the value in rows sets Columns and the value in columns sets Rows. One
    /// image gives 1 row, 2 give 1×2, 3–4 give 2×2, 5–6 give 2 rows of 3, and 7–9 give 3×3. Above 9
    /// neither is set, so the grid keeps its earlier shape.
    /// </summary>
    public void UpdateImages(List<string> images)
    {
        this.Images = images;
        //行
        var rows = 0;
        //列
        var columns = 0;
        if (images.Count <= 1)
        {
            columns = 1;
        }
        else if (images.Count <= 4)
        {
            rows = 2;
        }
        else if (images.Count <= 9)
        {
            rows = 3;
        }

        if (images.Count <= 2)
        {
            columns = 1;
        }
        else if (images.Count <= 6)
        {
            columns = 2;
        }
        else if (images.Count <= 9)
        {
            columns = 3;
        }

        ClearImage();
        gridformImages.Children.Clear();
        if (rows != 0)
        {
            gridformImages.Columns = rows;
        }
        if (columns != 0)
        {
            gridformImages.Rows = columns;
        }

        var bound = WpfScreenHelper.Screen.PrimaryScreen.Bounds;
        var dpi = ScreenHelper.GetScalingForPoint(new System.Drawing.Point(0, 0));
        // Each thumbnail is decoded at the screen height divided by the row count, so 1080 over 2
        // rows gives 540 pixels.
        int pHeight = (int)(bound.Height / dpi) / Math.Max(columns, 1);
        foreach (var key in images)
        {
            var uniImage = new Border();
            uniImage.MouseDown += Border_MouseDown;
            uniImage.BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x89, 0x89, 0x89));
            uniImage.BorderThickness = new Thickness(0.7, 0.7, 0.7, 0.7);
            if (!string.IsNullOrWhiteSpace(key))
            {
                try
                {
                    bool IsChange = false;
                    if (Path.GetFileName(key).Contains("changed"))
                    {
                        IsChange = true;
                    }
                    var bit = new BitmapImage();
                    var img = new Image();
                    img.Source = bit;                    
                    bit.BeginInit();
                    bit.DecodePixelHeight = pHeight;
                    // The bytes are read into memory, so the file is closed after reading and can
                    // later be deleted while its thumbnail is still shown.
                    bit.StreamSource = new MemoryStream(File.ReadAllBytes(key));
                    bit.EndInit();
                    if (IsChange)
                    {
                        img.Stretch = Stretch.Uniform;
                        img.HorizontalAlignment = HorizontalAlignment.Center;
                        img.VerticalAlignment = VerticalAlignment.Center;
                    }
                    uniImage.Child = img;
                }
                catch (Exception ex)
                {
                }
            }
  
            // A file that fails to load still adds an empty border, so the cell index keeps
            // matching the Images index.
            gridformImages.Children.Add(uniImage);
        }

        // Fills the grid with empty bordered cells, so 5 images in a 2×3 grid get one; while
        // Columns is still 0 the count is negative and nothing is added.
        var addNum = gridformImages.Rows * gridformImages.Columns - images.Count;
        for (int i = 0; i < addNum; i++)
        {
            var uniImage = new Border();
            uniImage.BorderBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x89, 0x89, 0x89));
            uniImage.BorderThickness = new Thickness(1, 1, 1, 1);
            gridformImages.Children.Add(uniImage);
        }

        gridformImages.UpdateLayout();
        // The editor is created once and receives the paths then; later UpdateImages calls do not
        // refill its list.
        if (ImageEditWnd == null)
        {
            ImageEditWnd = _container.Resolve<ImageEditWindow>();
            ImageEditWnd.IsVisibleChanged += ImageEditWnd_IsVisibleChanged;
            var vmwin = ImageEditWnd.DataContext as ImageEditWindowViewModel;
            if (vmwin != null)
            {
                vmwin.ImageFiles.AddRange(Images);
            }
        }
    }

    /// <summary>
    /// Padding cells have no handler, so the index always refers to an entry in Images.
    /// </summary>
    private void Border_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var index = gridformImages.Children.IndexOf(sender as UIElement);
        ShowImage(index);
    }

    private void ImageEditWnd_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is true)
        {
            
        }
        else
        {
            //check edit file changed
            var fs = (ImageEditWnd.DataContext as ImageEditWindowViewModel).GetImages();
            var changeKeys = new List<string>();
            for (var i = 0; i < Images.Count; i++)
            {
                var key = fs[i];
                if (!string.IsNullOrWhiteSpace(key))
                {
                    changeKeys.Add(Images[i]);
                    Images[i] = key;
                }
            }

            // The old files are deleted only after the grid has been rebuilt from the new paths,
            // and any delete failures are ignored.
            if (changeKeys.Count > 0)
            {
                this.UpdateImages(Images);
            }
            foreach (var key in changeKeys)
            {
                try
                {
                    File.Delete(key);
                }
                catch (Exception ex)
                {
                }
            }
        }
    }

    private void MultiImageButton_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Owner is set on every show, which lets the Closed handler leave a shown editor to close with
    /// this window. The chosen index is then selected and the tool is switched to Arrow.
    /// </summary>
    public void ShowImage(int imageNum)
    {
        if (ImageEditWnd == null)
        {
            ImageEditWnd = _container.Resolve<ImageEditWindow>();
            ImageEditWnd.IsVisibleChanged += ImageEditWnd_IsVisibleChanged;
            var vmwin = ImageEditWnd.DataContext as ImageEditWindowViewModel;
            if (vmwin != null)
            {
                vmwin.ImageFiles.AddRange(Images);
            }
        }

        ImageEditWnd.Owner = this;
        ImageEditWnd.Show();
        ImageEditWnd.Activate();
        var dataContext = ImageEditWnd.DataContext as ImageEditWindowViewModel;
        if (dataContext != null)
        {
            dataContext.SelImageIndex = imageNum;
            dataContext.ToolSet.ExecuteRemoteCommand(EToolImageSelectedStatus.Arrow.ToString(), "");
        }
    }

    /// <summary>
    /// Hiding the editor triggers ImageEditWnd_IsVisibleChanged, which brings in the edited images;
    /// the pen and eraser panels are closed here as well.
    /// </summary>
    public void ReturnImage()
    {
        if (ImageEditWnd != null)
        {
            if (ImageEditWnd.IsVisible)
            {
                Owner?.Activate();
                ImageEditWnd.Hide();
                var ed = ImageEditWnd.DataContext as ImageEditWindowViewModel;
                if (ed != null)
                {
                    ed.ToolSet.IsShowEraserSet = false;
                    ed.ToolSet.IsShowPenSet = false;
                }
            }
        }
    }
}
