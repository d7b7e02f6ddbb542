/*
 * A resize handle drawn as a small white square whose cursor matches its place on a selection
 * frame. Setting PosionType stores the value and picks the resize cursor for that edge or corner.
 * ControlPoint only holds a point for callers. WhenPointControlMovedHandler is static, so it is
 * shared by every instance rather than belonging to one handle.
 */
using SELMELIO.SpotLightLib.SpotLight.Enums;
using SELMELIO.SpotLightLib.SpotLight.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// PointControl.xaml 的交互逻辑
    /// </summary>
    public partial class PointControl : UserControl
    {
        #region 属性

        /// <summary>
        /// 移动事件
        /// </summary>
        public static System.EventHandler<MouseEventArgs> WhenPointControlMovedHandler;
        /// <summary>
        /// 控制点
        /// </summary>
        public Point ControlPoint { set; get; }

        /// <summary>
        /// Backing field for PosionType, written only through the property so the cursor stays in
        /// step with it.
        /// </summary>
        private PointControlPosionEnum posionType;

        /// <summary>
        /// 控制点位置类型
        /// </summary>
        public PointControlPosionEnum PosionType
        {
            get { return posionType; }
            set
            {
                posionType = value;
                // Opposite corners share a diagonal cursor and opposite edges share a straight
                // one: top-left and bottom-right use SizeNWSE, top-right and bottom-left use
                // SizeNESW.
                switch (posionType)
                {
                    case PointControlPosionEnum.LeftTopCorner:
                        this.Cursor = Cursors.SizeNWSE;
                        break;
                    case PointControlPosionEnum.TopMiddle:
                        this.Cursor = Cursors.SizeNS;
                        break;
                    case PointControlPosionEnum.RightTopCorner:
                        this.Cursor = Cursors.SizeNESW;
                        break;
                    case PointControlPosionEnum.RightMiddle:
                        this.Cursor = Cursors.SizeWE;
                        break;
                    case PointControlPosionEnum.RightBottomCorner:
                        this.Cursor = Cursors.SizeNWSE;
                        break;
                    case PointControlPosionEnum.BottomMiddle:
                        this.Cursor = Cursors.SizeNS;
                        break;
                    case PointControlPosionEnum.LeftBottomCorner:
                        this.Cursor = Cursors.SizeNESW;
                        break;
                    case PointControlPosionEnum.LeftMiddle:
                        this.Cursor = Cursors.SizeWE;
                        break;
                    // Any other enum value is still stored, but the current cursor is left
                    // unchanged.
                    default: return;
                }

            }
        }

        #endregion

        /// <summary>
        /// 控制点
        /// </summary>
        public PointControl()
        {
            InitializeComponent();
        }

    }
}
