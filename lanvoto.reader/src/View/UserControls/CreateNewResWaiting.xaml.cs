/*
 * Shows the default waiting layout; when the build's project branch is GuangXi, the second layout
 * is shown and the default one is hidden instead.
 */
using SELMELIO.ZaldeNix;
using System.Windows;
using System.Windows.Controls;

namespace lanvoto.reader.View.UserControls
{
    /// <summary>
    /// CreateNewResWaiting.xaml 的交互逻辑
    /// </summary>
    public partial class CreateNewResWaiting : UserControl
    {
        public CreateNewResWaiting()
        {
            InitializeComponent();
            if (SdkConstants.PROJECT_BRANCH_TYPE == SELMELIO.Enums.ProjectBranchEnum.GuangXi)
            {
                this.gridGX.Visibility = Visibility.Visible;
                this.gridNormal.Visibility = Visibility.Hidden;
            }
        }
    }
}
