/*
 * Holds the text, icons and percentage shown by a download dialog. It starts with default waiting
 * text, two resource image paths and 0 %, and ProgressText is always derived from Progress.
 */
using System;


using Prism.Regions;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.CommonUI.ViewModels
{
    public class DownloadWindowViewModel : BindableBase
    {

        public DownloadWindowViewModel()
        {
            this.Description = "请耐心等待...";
            this.Title = "正在下载...";
            this.DescribeIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/download_download.png";
            this.TitleIcon = "/WELDEDEX.TeacherSpace.Styles;component/Images/download_download_icon.png";
            // The field is already 0, so SetProperty raises nothing here, but the assignment still
            // runs the setter that produces the initial "0%" text.
            Progress = 0;
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }
        private string describeIcon;
        public string DescribeIcon
        {
            get { return describeIcon; }
            set { SetProperty(ref describeIcon, value); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        private string titleIcon;
        public string TitleIcon
        {
            get { return titleIcon; }
            set { SetProperty(ref titleIcon, value); }
        }

        private string progressText;
        public string ProgressText
        {
            get { return progressText; }
            set { SetProperty(ref progressText, value); }
        }

        private int progress;
        public int Progress
        {
            get { return progress; }
            set
            {
                // ProgressText is rewritten on every assignment, even when the value is unchanged:
                // setting 45 gives "45%". Any text set directly is replaced by the next Progress
                // value.
                SetProperty(ref this.progress, value);
                ProgressText = $"{value}%";
            }
        }
    }

}
