/*
 * Builds a fixed left-hand navigation tree of top-level SpaceNavItem entries, some with child
 * entries, and turns selection anywhere in it into one SelectedChanged event. Selecting a
 * top-level item expands it if it has children, collapses every other item and selects its first
 * child. That child selection is forwarded through the handler each item receives in CreateItem.
 * Items without children raise the event themselves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WELDEDEX.TeacherSpace.CommonUI;
using WELDEDEX.TeacherSpace.Styles;
using System.Linq;
using System.Collections.Generic;
using Prism.Mvvm;

namespace WELDEDEX.TeacherSpace.ViewModels
{
    /// <summary>
    /// 菜单
    /// </summary>
    public class MainMenuViewModel : BindableBase
    {
        /// <summary>
        /// Typed as CommonItem, but every entry is created by CreateItem as a SpaceNavItem. The
        /// cast in the SelectedItem setter relies on this.
        /// </summary>
        private List<CommonItem> navItems;
        /// <summary>
        /// 菜单
        /// </summary>
        public List<CommonItem> NavItems
        {
            get { return navItems; }
            set { SetProperty(ref navItems, value); }
        }

        private SpaceNavItem selectedItem;
        /// <summary>
        /// 选择项
        /// </summary>
        public SpaceNavItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                SetProperty(ref selectedItem, value);
                if (value != null)
                {
                    // For an item with children, such as the resource centre, the first child
                    // becomes the selection and the item expands. For a leaf item, such as the
                    // home item, firstItem is null and the item stays collapsed.
                    var firstItem = selectedItem.ChildNavItems.FirstOrDefault();
                    SelectedItem.IsExpand = firstItem != null;
                    // This assignment raises the item's own SelectedChanged even when the value is
                    // null, and that event is forwarded to this class's SelectedChanged. So
                    // selecting a leaf raises the event first with null and then with the item
                    // itself.
                    SelectedItem.SelectedItem = firstItem;
                    // Collapses every other top-level item, so at most one group is expanded.
                    NavItems.ForEach(p => {
										    if(p != selectedItem){
										    	(p as SpaceNavItem).IsExpand = false;
										    }
										});

                    // Items that have children are reported through the forwarded child selection
                    // instead.
                    if (firstItem == null)
                    {
                        SelectedChanged?.Invoke(value);
                    }
                }
            }
        }

        /// <summary>
        /// Raised with the page item to open: a chosen child, or a top-level item that has no
        /// children.
        /// </summary>
        public event Action<SpaceNavItem> SelectedChanged;

        public MainMenuViewModel()
        {
            NavItems = new List<CommonItem>();

            var home = CreateItem("首页", "teaching", "leftSide/menu_home.svg", "leftSide/menu_home_selected.svg");

            NavItems.Add(home);

            var 备授课 = CreateItem("备授课", "teaching/my-urriculum", "leftSide/menu_teaching.svg", "leftSide/menu_teaching_selected.svg");

            NavItems.Add(备授课);

            var 数字教材 = CreateItem("数字教材", "teaching/my-teaching-material", "leftSide/menu_textbook.svg", "leftSide/menu_textbook_selected.svg");

            NavItems.Add(数字教材);

            // This group's own URL matches its first child's URL.
            var 资源中心 = CreateItem("资源中心", "teaching/resource-library", image: "leftSide/menu_resources.svg", activeImage: "leftSide/menu_resources_selected.svg");
            NavItems.Add(资源中心);
						资源中心.ChildNavItems.Add(CreateItem("资源库", "teaching/resource-library", "", "", null));
						资源中心.ChildNavItems.Add(CreateItem("试卷库", "teaching/stage-test", "", "", null));
						资源中心.ChildNavItems.Add(CreateItem("题库", "teaching/question-bank", "", "", null));
						资源中心.ChildNavItems.Add(CreateItem("校本资源库", "teaching/resource-school", "", "", null));

            var 作业管理 = CreateItem("作业管理", "teaching/correcting-homework", image: "leftSide/menu_homework.svg", activeImage: "leftSide/menu_homework_selected.svg");
            NavItems.Add(作业管理);

            作业管理.ChildNavItems.Add(CreateItem("作业管理", "teaching/correcting-homework", "", "", null));
						作业管理.ChildNavItems.Add(CreateItem("学生错题库", "teaching/student-errors", "", "", null));

            var 教学数据 = CreateItem("教学数据", "teaching/teachingStatistics", image: "leftSide/menu_data.svg", activeImage: "leftSide/menu_data_selected.svg");
            NavItems.Add(教学数据);

            教学数据.ChildNavItems.Add(CreateItem("教学统计", "teaching/teachingStatistics", "", "", null));
            教学数据.ChildNavItems.Add(CreateItem("学情分析", "teaching/learnin-analyze", "", "", null));
						
            // Selects the home item. This happens inside the constructor, before anyone can
            // subscribe to SelectedChanged, so no event reaches outside callers.
            SelectedItem = NavItems.FirstOrDefault() as SpaceNavItem;
        }

        /// <summary>
        /// Image paths are resolved once through StylesConst.GetImage. Child items are created with
        /// empty image paths.
        /// </summary>
        public SpaceNavItem CreateItem(string title, string url, string image = "", string activeImage = "", SpaceNavItem parent = null)
        {
            var home = new SpaceNavItem() { Title = title, Image = StylesConst.GetImage(image), ImageActive = StylesConst.GetImage(activeImage), NavUrl = url };
            // Every item, top-level or child, gets its selection forwarded to this class's
            // SelectedChanged.
            home.SelectedChanged += HomeItem_SelectedChanged;
            return home;
        }


        private void HomeItem_SelectedChanged(SpaceNavItem obj)
        {
            SelectedChanged?.Invoke(obj);
        }

    }

    public class SpaceNavItem : CommonItem
    {
        private string imageActive;
        /// <summary>
        /// 选中的图片
        /// </summary>
        public string ImageActive
        {
            get { return imageActive; }
            set { SetProperty(ref imageActive, value); }
        }

        /// <summary>
        /// A plain List, so adding children after binding raises no collection change notification.
        /// </summary>
        List<SpaceNavItem> childNavItems = new List<SpaceNavItem>();
        /// <summary>
        /// 子菜单
        /// </summary>
        public List<SpaceNavItem> ChildNavItems
        {
            get { return childNavItems; }
            set { SetProperty(ref childNavItems, value); }
        }


        private SpaceNavItem selectedItem;
        /// <summary>
        /// 选择项
        /// </summary>
        public SpaceNavItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                SetProperty(ref selectedItem, value);
                // The event is raised on every assignment, even when SetProperty finds the value
                // unchanged or the value is null.
                SelectedChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// The menu view model subscribes to this for each item it creates and re-raises it as its
        /// own SelectedChanged.
        /// </summary>
        public event Action<SpaceNavItem> SelectedChanged;

        private bool isExpand;
        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpand
        {
            get { return isExpand; }
            set { SetProperty(ref isExpand, value); }
        }

        private string navUrl;
        /// <summary>
        /// 打开的页面
        /// </summary>
        public string NavUrl
        {
            get { return navUrl; }
            set { SetProperty(ref navUrl, value); }
        }

    }
}
