using System;
using System.Windows;
using System.Windows.Controls;
using lanvoto.reader.ViewModel;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// 资源的共享分组，以GroupInfoViewModel上的复选框显示
    /// </summary>
    public partial class GroupInfoControl : UserControl
    {
        private readonly GroupInfoViewModel mGroupVM = new GroupInfoViewModel();

        public event EventHandler SingleCheckBoxChecked;
        public event EventHandler SingleUnCheckBoxChecked;
        public event EventHandler CreateGroupClick;

        public GroupInfoControl()
        {
            InitializeComponent();
            DataContext = mGroupVM;
        }

        public bool InitGroupList(string userId, string groupIds)
        {
            return mGroupVM.Init(userId, groupIds);
        }

        /// <summary>
        /// 重新加载用户的分组，保留当前选择
        /// </summary>
        public bool GetGroups()
        {
            return mGroupVM.Init(CommonParamter.Instance.LoginUserId, mGroupVM.GetSelectedGroupIds());
        }

        public void SetAllGroupList(bool isChecked)
        {
            mGroupVM.SetAllGroupList(isChecked);
        }

        public bool GetGroupSelected()
        {
            return mGroupVM.GetGroupSelected();
        }

        public string GetSelectedGroupIds()
        {
            return mGroupVM.GetSelectedGroupIds();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SingleCheckBoxChecked?.Invoke(this, EventArgs.Empty);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SingleUnCheckBoxChecked?.Invoke(this, EventArgs.Empty);
        }

        private void btnCreateGroup_Click(object sender, RoutedEventArgs e)
        {
            CreateGroupClick?.Invoke(this, EventArgs.Empty);
        }
    }
}
