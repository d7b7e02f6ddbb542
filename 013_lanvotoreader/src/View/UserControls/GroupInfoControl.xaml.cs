using System;
using System.Windows;
using System.Windows.Controls;
using lanvoto.reader.ViewModel;
using SELMELIO.SelvaRa.Paramter;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// The sharing groups of a resource as check boxes over GroupInfoViewModel.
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
        /// Loads the user's groups again, keeping the current selection.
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
