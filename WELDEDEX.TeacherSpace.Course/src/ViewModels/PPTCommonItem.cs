using System;
using System.Collections.Generic;
using Prism.Commands;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.CommonUI.Views;

namespace WELDEDEX.TeacherSpace.Course.ViewModels
{
    /// <summary>
    /// 课件（PPT）项：当前选中的课件，其余课件可从下拉列表中切换
    /// </summary>
    public class PPTCommonItem : CommonItem
    {
        private bool hasMoreItems;
        private bool showMorePPT;
        private string stateImage;
        private string downLoadingStateImage;

        public string ResourceId { get; set; }

        /// <summary>
        /// 其他课件
        /// </summary>
        public List<PPTCommonItem> Items { get; set; } = new List<PPTCommonItem>();

        public bool HasMoreItems
        {
            get { return hasMoreItems; }
            set { SetProperty(ref hasMoreItems, value); }
        }

        /// <summary>
        /// 其他课件的下拉列表是否打开
        /// </summary>
        public bool ShowMorePPT
        {
            get { return showMorePPT; }
            set { SetProperty(ref showMorePPT, value); }
        }

        /// <summary>
        /// 下载状态图片
        /// </summary>
        public string StateImage
        {
            get { return stateImage; }
            set { SetProperty(ref stateImage, value); }
        }

        public string DownLoadingStateImage
        {
            get { return downLoadingStateImage; }
            set { SetProperty(ref downLoadingStateImage, value); }
        }

        /// <summary>
        /// 本地放映的PPT视图
        /// </summary>
        public PPTView LocalPPTView { get; set; }

        public bool IsLocalPPT { get; set; }

        /// <summary>
        /// 页标题
        /// </summary>
        public List<string> PPTTitles { get; set; } = new List<string>();

        /// <summary>
        /// 当前页（从0开始），-1：还不知道
        /// </summary>
        public int SelPPTPage { get; set; } = -1;

        public int TotolPPTPage { get; set; }

        /// <summary>
        /// 从下拉列表中选了另一个课件
        /// </summary>
        public event Action<PPTCommonItem> SelItemChangedEvent;

        public DelegateCommand ShowMoreCommand => new DelegateCommand(() => ShowMorePPT = !ShowMorePPT);

        public DelegateCommand<PPTCommonItem> SelItemCommand => new DelegateCommand<PPTCommonItem>(item =>
        {
            ShowMorePPT = false;
            if (item != null)
            {
                SelItemChangedEvent?.Invoke(item);
            }
        });
    }
}
