/*
 * Pages through a set of image files, each shown in its own ImageEditView, alongside a companion
 * ImageToolWindow that holds the shared image tool settings. ImageFiles must be filled before the
 * window's Loaded command runs, because that is when one view per file is created, in the same
 * order. That keeps TotalImages[i] matched to ImageFiles[i]. Selection changes update the
 * "current/total" counter and raise ImageChanged. GetImages writes the edited images to PNG files
 * next to their sources.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TeacherBoard.ViewModels;
using WELDEDEX.TeacherBoard.CommonUI.Event;
using WELDEDEX.TeacherBoard.CommonUI.Views;
using WELDEDEX.TeacherSpace.Application;
using WELDEDEX.TeacherSpace.Common;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    public class ImageEditWindowViewModel : BindableBase
    {
        private IContainerExtension _container;

        /// <summary>
        /// Owned by the edit window and shown or hidden whenever the owner's visibility changes.
        /// </summary>
        private ImageToolWindow imageToolWnd { get; set; }

        private string imageCount;
        public ImageEditWindowViewModel(IContainerExtension container)
        {
            _container = container;
            ImageCount = "0/0";
        }

        public ImageToolWindowViewModel ToolSet { get; set; }

        public string ImageCount { get => imageCount; set => SetProperty(ref imageCount, value); }

        /// <summary>
        /// One ImageEditView per entry in ImageFiles, in the same order.
        /// </summary>
        private List<UIElement> TotalImages = new List<UIElement>();

        public List<string> ImageFiles = new List<string>();

        private UIElement selImage;


        /// <summary>
        /// Raised with the zero-based index of the newly selected image.
        /// </summary>
        public event Action<int> ImageChanged;


        public UIElement SelImage
        {
            get => selImage;
            set
            {
                // The newly selected view is given the current tool settings, when ToolSet is set.
                SetProperty(ref selImage, value);

                if (value is ImageEditView imageEditView)
                {
                    imageEditView.Update(ToolSet?.ImageBoardSet);
                }
            }
        }

        private int _selImageIndex = 0;
        /// <summary>
        /// Clamps out-of-range values before selecting. With 5 files, 7 becomes 4 and −2 becomes 0.
        /// </summary>
        public int SelImageIndex
        {
            get => _selImageIndex;
            set
            {
                int val = 0;
                if (value < 0)
                {
                    val = 0;
                }
                else if (value >= ImageFiles.Count)
                {
                    val = ImageFiles.Count - 1;
                }
                else
                {
                    val = value;
                }

                _selImageIndex = val;

                SelImage = TotalImages[val];

                UpdateState(val);
            }
        }


        private DelegateCommand<object> _loadedCommand;
        public DelegateCommand<object> LoadedCommand =>
            _loadedCommand ?? (_loadedCommand = new DelegateCommand<object>(ExecuteLoadedCommand));

        void ExecuteLoadedCommand(object parameter)
        {
            // Resolves the tool window, owns it by the loading window and creates one view per
            // file. It then links the tool window's view model back to this one.
            imageToolWnd = _container.Resolve<ImageToolWindow>();


            var e = parameter as RoutedEventArgs;

            var wnd = e.Source as Window;
            imageToolWnd.Owner = wnd;

            imageToolWnd.Owner.IsVisibleChanged += Owner_IsVisibleChanged;

            imageToolWnd.Show();

            foreach (var item in ImageFiles)
            {
                var imageEditView = _container.Resolve<ImageEditView>();
                imageEditView.FileName = item;

                TotalImages.Add(imageEditView);
            }

            var vm = imageToolWnd.DataContext as ImageToolWindowViewModel;
            ToolSet = vm;
            vm.ImageEditWindowVM = this;
        }

        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue as bool? == true)
            {
                imageToolWnd.Show();
            }
            else
            {
                imageToolWnd.Hide();
            }

        }

        private DelegateCommand backCommand;
        public DelegateCommand BackCommand =>
            backCommand ?? (backCommand = new DelegateCommand(ExecuteBackCommand));

        void ExecuteBackCommand()
        {
            // IndexOf gives −1 when the selection is not in the list, and that also stops here.
            var nextIndex = TotalImages.IndexOf(selImage);
            if (nextIndex <= 0)
                return;
            nextIndex--;
            SelImage = TotalImages[nextIndex];
            UpdateState(nextIndex);
        }

        private DelegateCommand nextCommand;
        public DelegateCommand NextCommand =>
            nextCommand ?? (nextCommand = new DelegateCommand(ExecuteNextCommand));

        void ExecuteNextCommand()
        {
            // With no selection in the list, IndexOf gives −1, which steps to 0 and selects the
            // first image.
            var nextIndex = TotalImages.IndexOf(selImage);
            if (nextIndex >= TotalImages.Count-1)
                return;
            nextIndex++;
            SelImage = TotalImages[nextIndex];
            UpdateState(nextIndex);
        }

        /// <summary>
        /// Returns one entry per image in view order: the path of the new PNG for edited images, or
        /// an empty string when the image is unchanged, rendering yields no bytes, or anything
        /// throws. The output name combines the source folder with a timestamp and "_changed.png",
        /// passed through FileHelper.GetRecommentFileName. IsChanged is cleared only after a
        /// successful write, so a failed image is retried on the next call.
        /// </summary>
        public List<string> GetImages()
        {
            var result = new List<string>();
            for (int i = 0; i < TotalImages.Count; i++)
            {
                UIElement uIElement = TotalImages[i];

                string destFileConvert = FileHelper.GetRecommentFileName(Path.Combine(Path.GetDirectoryName(ImageFiles[i]), $"{DateTime.Now.ToYMDHMSCode()}_changed.png"));

                try
                {
                    var imageView = uIElement as ImageEditView;

                    if (!imageView.IsChanged)
                    {
                        // Throwing sends unchanged images to the catch block, which records an
                        // empty string for them.
                        throw new Exception("not changed");
                    }

                    imageView.ResetState();

                    byte[] data = UIElementHelper.GetPngImage(imageView.inkCanvas, 1, 100);
                    if (data == null || data.Length == 0)
                    {
                        throw new Exception("empty data");
                    }

                    File.WriteAllBytes(destFileConvert, data);

                    result.Add(destFileConvert);

                    imageView.IsChanged = false;
                }
                catch (Exception)
                {
                    result.Add(string.Empty);
                }
            }
            return result;
        }

        public ImageEditView GetCurImageEdit()
        {
            return selImage as ImageEditView;
        }


        public IEnumerable<ImageEditView> GetAllImageEdit()
        {
            // Cast throws if any entry is not an ImageEditView.
            return TotalImages.Cast<ImageEditView>();
        }


        void UpdateState(int curIndex)
        {
            // Shows a one-based position, for example index 2 of 5 gives "3/5".
            ImageCount = $"{curIndex + 1}/{TotalImages.Count}";

            ImageChanged?.Invoke(curIndex);
        }
    }
}
