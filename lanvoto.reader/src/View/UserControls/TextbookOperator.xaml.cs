/*
 * Drives a radial toolbar of Arc sectors: clicking a main sector or its icon highlights that
 * sector, shows its sub-menu grid, swaps its icon to the hover image, then raises the event chosen
 * by parsing the element's Tag into MainMenusTypes. Sub-menu handlers for pencil width, pencil
 * colour, line or curve type, highlight colour, eraser and pushpin mark the clicked element as
 * selected and forward its parsed Tag through the matching event. Selection state lives in the
 * controls' own Style, Fill and Source, found by name through FindName, while mStrCurArcName
 * remembers the open main sector. A logo click toggles the whole menu, and a second click within
 * the reset window raises LogoClicked instead.
 */
using SELMELIO.Controls;
using Microsoft.Expression.Shapes;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace lanvoto.reader.View.UserControls
{
    public partial class TextbookOperator : UserControl
    {
        // 鼠标点击
        private int mMouseClickCount = 0;

        /// <summary>
        /// Name of the main Arc now highlighted. It is empty until the first SelectArc call, and it
        /// is also the prefix used to build the names of its "Menu" grid and "Image" element.
        /// </summary>
        private string mStrCurArcName = string.Empty;

        /// <summary>
        /// Sub-menu events receive the MainMenusTypes value parsed from the clicked element's Tag.
        /// They are raised only when a handler is attached.
        /// </summary>
        public event TextBookSubManusEventHandler EraserMenuClicked;

        public event TextBookSubManusEventHandler PencilMenuClicked;

        public event TextBookSubManusEventHandler HighlightMenuClicked;

        public event TextBookSubManusEventHandler PushpinMenuClicked;

        /// <summary>
        /// Main-menu events carry no argument. SwitchMainMenusEvents raises them only after
        /// checking for a subscriber.
        /// </summary>
        public event TextBookMainMenusEventHandler CaptureMenuClicked;

        public event TextBookMainMenusEventHandler BookMarkMenuClicked;

        public event TextBookMainMenusEventHandler SpotlightMenuClicked;

        /// <summary>
        /// Raised when the logo is clicked again before the click counter resets.
        /// </summary>
        public event LogoEventHandelre LogoClicked;

        /// <summary>
        /// When set, SetPencilInfo copies these saved styles and images back onto the pencil
        /// controls it is not resetting. SetPencilInfo nulls it on every exit, so saved state is
        /// applied at most once.
        /// </summary>
        private PencilInfo mPencilInfo = null;

        public TextbookOperator()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Relies on a naming scheme: a main Arc named X pairs with a Grid "XMenu" and an Image
        /// "XImage". For example, switching from "A" to "B" unhighlights A, hides AMenu and reverts
        /// AImage, then does the reverse for B.
        /// </summary>
        public void SelectArc(String strName)
        {
            // Null, empty or already-selected names return without change, so a repeat click does
            // not re-run the show steps.
            if (String.IsNullOrEmpty(strName) || mStrCurArcName == strName)
            {
                return;
            }

            // Undoing the old selection is skipped on the first call, when nothing is selected
            // yet.
            if (!String.IsNullOrEmpty(mStrCurArcName))
            {
                ShowArcBK(mStrCurArcName, false);
                ShowArcMenu(mStrCurArcName, false);
                ShowArcImage(mStrCurArcName, false);
            }

            mStrCurArcName = strName;

            ShowArcBK(strName, true);
            ShowArcMenu(strName, true);
            ShowArcImage(strName, true);
        }

        private void ShowArcMenu(String strArcName, bool isShow)
        {
            String strArcMenuName = String.Format("{0}Menu", strArcName);
            // FindName looks in this control's XAML namescope. A missing or non-Grid element is
            // skipped silently.
            Grid arcMenu = this.FindName(strArcMenuName) as Grid;
            if (arcMenu != null)
            {
                if (isShow)
                {
                    arcMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    // Sub-menu fills are cleared before hiding, so the menu does not reopen with
                    // an old eraser or pushpin choice still marked.
                    DelSubMenuFillColer(arcMenu);
                    arcMenu.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ShowArcImage(String strArcName, bool isShow)
        {
            string strArcImageName = String.Format("{0}Image", strArcName);
            Image arcMenuImage = this.FindName(strArcImageName) as Image;
            if (arcMenuImage != null)
            {
                // The image is toggled by text replacement in its URI string. For example,
                // ".../x_normal.png" becomes ".../x_mouse_over.png" and back again. A path holding
                // neither suffix reloads the same image.
                string strImageSource = arcMenuImage.Source.ToString();

                if (isShow)
                {
                    strImageSource = strImageSource.Replace("normal.png", "mouse_over.png");
                    arcMenuImage.Source = new BitmapImage(new Uri(strImageSource, UriKind.RelativeOrAbsolute));
                }
                else
                {
                    strImageSource = strImageSource.Replace("mouse_over.png", "normal.png");
                    arcMenuImage.Source = new BitmapImage(new Uri(strImageSource, UriKind.RelativeOrAbsolute));
                }
            }
        }

        private void Arc_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicks from anything other than an Arc are ignored.
            Arc arc = sender as Arc;
            if (arc == null)
            {
                return;
            }

            this.SelectArc(arc.Name);

            // The Tag must hold a MainMenusTypes member name. It is matched case-insensitively
            // here, while the sub-menu handlers parse case-sensitively. A null or unknown Tag
            // makes Enum.Parse throw.
            string strTag = arc.Tag as string;
            MainMenusTypes swtichEnum = (MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), strTag, true);
            SwitchMainMenusEvents(swtichEnum);
        }

        private void Arc_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 笔的大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PencilMenuEllipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //保留当前值
            SetPencilInfo(1);

            // SetPencilInfo(1) has already reset all three width ellipses to the unselected style.
            // Giving only the clicked one the selected style therefore keeps a single width
            // chosen.
            Ellipse element = sender as Ellipse;
            if (element == null)
            {
                return;
            }
            element.Style = this.FindResource("ellipseSelectLineWidth") as Style;

            string strTag = element.Tag as string;
            // Parsed case-sensitively, so the Tag must match the enum member's exact casing.
            MainMenusTypes swtichEnum = (MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), strTag);

            if (this.PencilMenuClicked != null)
            {
                this.PencilMenuClicked(swtichEnum);
            }
        }

        /// <summary>
        /// 笔的颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PencilMenuArc_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //保留当前值
            SetPencilInfo(2);

            // The colour arcs were reset by SetPencilInfo(2) just above, so only the clicked arc
            // ends up with the selected colour style.
            Arc arc = sender as Arc;
            if (arc == null)
            {
                return;
            }

            // Marking the routed event handled stops handlers on enclosing elements from also
            // reacting to this click.
            e.Handled = true;
            arc.Style = this.FindResource("arcColorSelectMenuStyle") as Style;

            if (this.PencilMenuClicked != null)
            {
                string strTag = arc.Tag as string;
                MainMenusTypes swtichEnum = (MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), strTag);

                PencilMenuClicked(swtichEnum);
            }
        }

        /// <summary>
        /// 笔类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PencilType_MouseDown(object sender, RoutedEventArgs e)
        {
            //保留当前值
            SetPencilInfo(3);
            Border border = sender as Border;
            if (border == null)
            {
                return;
            }

            e.Handled = true;
            // Only the border named "PencilButtonLine" counts as the line button. Any other border
            // sender gets the curve image. SetPencilInfo(3) has reset both images first, so
            // exactly one shows as selected.
            if (border.Name == "PencilButtonLine")
            {
                this.imageline.Source = new BitmapImage(new Uri(@"pack://application:,,,/lanvoto.reader;component/Resources/Images/line_select.png"));
            }
            else
            {
                this.imageCurve.Source = new BitmapImage(new Uri(@"pack://application:,,,/lanvoto.reader;component/Resources/Images/curve_select.png"));
            }

            if (this.PencilMenuClicked != null)
            {
                string strTag = border.Tag as string;
                MainMenusTypes swtichEnum = (MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), strTag);

                PencilMenuClicked(swtichEnum);
            }
        }

        /// <summary>
        /// The highlight-colour counterpart of PencilMenuArc_MouseDown. SetPencilInfo(4) resets the
        /// four highlight arcs before the clicked one is styled as selected.
        /// </summary>
        private void HighlightMenuArc_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //保留当前值
            SetPencilInfo(4);

            Arc arc = sender as Arc;
            if (arc == null)
            {
                return;
            }

            arc.Style = this.FindResource("arcColorSelectMenuStyle") as Style;

            e.Handled = true;

            if (this.HighlightMenuClicked != null)
            {
                string strTag = arc.Tag as string;
                MainMenusTypes swtichEnum = (MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), strTag);

                HighlightMenuClicked(swtichEnum);
            }
        }

        /// <summary>
        /// 当前菜单点击
        /// </summary>
        /// <param name="nCurSelectFlg">1 = 笔画大小,2 = 笔画颜色,3 = 笔类型,4 荧光笔颜色</param>
        private void SetPencilInfo(int nCurSelectFlg)
        {
            // Every call first resets the four eraser sectors to the unselected brush. Each flag
            // then resets the group being changed and restores the other pencil groups from
            // mPencilInfo when it is present. Flag 4 touches only the highlight arcs. A flag
            // outside 1 to 4 only resets the eraser fills.
            try
            {
                // FindResource throws when the key is missing. "as SolidColorBrush" yields null if
                // the resource has another type.
                EraserMenuArcClear.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;
                EraserMenuHighligheArcClear.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;
                EraserMenuArcEraser.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;
                EraserMenuHighligheArcEraser.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;

                switch (nCurSelectFlg)
                {
                    case 1:
                        PencilMenuEllipse3.Style = this.FindResource("ellipseLineWidth") as Style;
                        PencilMenuEllipse6.Style = this.FindResource("ellipseLineWidth") as Style;
                        PencilMenuEllipse10.Style = this.FindResource("ellipseLineWidth") as Style;
                        if (mPencilInfo != null)
                        {
                            PencilMenuArc1.Style = mPencilInfo.PencilMenuArc1Style;
                            PencilMenuArc2.Style = mPencilInfo.PencilMenuArc2Style;
                            PencilMenuArc3.Style = mPencilInfo.PencilMenuArc3Style;
                            PencilMenuArc4.Style = mPencilInfo.PencilMenuArc4Style;
                            imageCurve.Source = mPencilInfo.CurveImageSource;
                            imageline.Source = mPencilInfo.LineImageSource;
                        }
                        break;
                    case 2:
                        PencilMenuArc1.Style = this.FindResource("arcColorMenuStyle") as Style;
                        PencilMenuArc2.Style = this.FindResource("arcColorMenuStyle") as Style;
                        PencilMenuArc3.Style = this.FindResource("arcColorMenuStyle") as Style;
                        PencilMenuArc4.Style = this.FindResource("arcColorMenuStyle") as Style;
                        if (mPencilInfo != null)
                        {
                            PencilMenuEllipse3.Style = mPencilInfo.PencilMenuEllipse3Style;
                            PencilMenuEllipse6.Style = mPencilInfo.PencilMenuEllipse6Style;
                            PencilMenuEllipse10.Style = mPencilInfo.PencilMenuEllipse10Style;
                            imageCurve.Source = mPencilInfo.CurveImageSource;
                            imageline.Source = mPencilInfo.LineImageSource;
                        }
                        break;
                    case 3:
                        imageCurve.Source = new BitmapImage(new Uri("pack://application:,,,/lanvoto.reader;component/Resources/Images/curve.png"));
                        imageline.Source = new BitmapImage(new Uri("pack://application:,,,/lanvoto.reader;component/Resources/Images/line.png"));

                        if (mPencilInfo != null)
                        {
                            PencilMenuEllipse3.Style = mPencilInfo.PencilMenuEllipse3Style;
                            PencilMenuEllipse6.Style = mPencilInfo.PencilMenuEllipse6Style;
                            PencilMenuEllipse10.Style = mPencilInfo.PencilMenuEllipse10Style;
                            PencilMenuArc1.Style = mPencilInfo.PencilMenuArc1Style;
                            PencilMenuArc2.Style = mPencilInfo.PencilMenuArc2Style;
                            PencilMenuArc3.Style = mPencilInfo.PencilMenuArc3Style;
                            PencilMenuArc4.Style = mPencilInfo.PencilMenuArc4Style;
                        }

                        break;
                    case 4:
                        HighlightMenuArc1.Style = this.FindResource("arcColorMenuStyle") as Style;
                        HighlightMenuArc2.Style = this.FindResource("arcColorMenuStyle") as Style;
                        HighlightMenuArc3.Style = this.FindResource("arcColorMenuStyle") as Style;
                        HighlightMenuArc4.Style = this.FindResource("arcColorMenuStyle") as Style;
                        break;
                }
            }
            finally
            {
                // Clearing in finally means the saved state is discarded even when a resource
                // lookup throws part way through.
                mPencilInfo = null;
            }
        }

        /// <summary>
        /// 橡皮擦
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EraserMenuArc_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Eraser sectors show their selection through Fill rather than Style, which
            // DelSubMenuFillColer depends on.
            Arc arc = sender as Arc;
            if (arc == null)
            {
                return;
            }

            e.Handled = true;
            HandleEraserMenuClicked(arc);
        }

        private void EraserImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // An eraser icon's Tag holds the name of its Arc, so clicking the icon behaves like
            // clicking the sector.
            Image image = sender as Image;
            if (image == null || image.Tag == null)
            {
                return;
            }

            Arc arc = this.FindName(image.Tag.ToString()) as Arc;
            if (arc == null)
            {
                return;
            }

            e.Handled = true;
            HandleEraserMenuClicked(arc);
        }

        private void PushpinMenuArc_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Arc arc = sender as Arc;
            if (arc == null)
            {
                return;
            }

            e.Handled = true;
            HandelPushpinMenuClicked(arc);
        }

        private void PushpinMenuStackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both pushpin sectors are reset before the sender is checked, so even an ignored
            // click clears their selection colour.
            PushpinMenuArcList.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;
            PushpinMenuArcInput.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;

            StackPanel stackpanel = sender as StackPanel;
            if (stackpanel == null || stackpanel.Tag == null)
            {
                return;
            }

            // The panel's Tag names the pushpin Arc it stands for. A tag naming no Arc ends the
            // handler with both sectors left unselected.
            Arc arc = this.FindName(stackpanel.Tag.ToString()) as Arc;
            if (arc == null)
            {
                return;
            }

            e.Handled = true;
            HandelPushpinMenuClicked(arc);
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        // 鼠标单击事件
        private void Image_MouseDown(object sender, MouseEventArgs e)
        {
            // Each main icon's Tag equals the name of its Arc, which lets the icon reuse the Arc's
            // selection and dispatch path.
            Image image = sender as Image;
            if (image == null || image.Tag == null)
            {
                return;
            }

            string strTag = image.Tag.ToString();
            // Only the "logo" tag toggles the menu or raises LogoClicked. SelectArc still runs for
            // it below, so the previously selected sector is unhighlighted and its elements that
            // do not exist under the logo name are skipped.
            if (strTag == "logo")
            {
                //设置菜单显示状态
                ShowOperator();
            }

            this.SelectArc(strTag);

            Arc arc = this.FindName(strTag) as Arc;
            if (arc == null)
            {
                return;
            }

            string swtichStrTag = arc.Tag as string;
            // Matched case-insensitively, like Arc_MouseDown.
            MainMenusTypes swtichEnum = (MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), swtichStrTag, true);
            SwitchMainMenusEvents(swtichEnum);
        }

        /// <summary>
        /// Runs on the background thread started by ShowOperator. For example, clicks at 0 ms and
        /// 300 ms make the count 2 and raise LogoClicked. The reset at 500 ms then lets a click at
        /// 700 ms toggle the menu again.
        /// </summary>
        private void ShowOperatorMouseClickAction()
        {
            Thread.Sleep(500);
            mMouseClickCount = 0;
        }

        private void ShowArcBK(string strArcName, bool isShow)
        {
            Arc arc = this.FindName(strArcName) as Arc;
            if (arc != null)
            {
                // BrushConverter parses the ARGB hex text. The first colour marks the selected
                // sector and the second is the unselected fill.
                arc.Fill = (Brush)new BrushConverter().ConvertFrom(isShow ? "#CC1E90FF" : "#CC333333");
            }
        }

        // 清除子菜单中橡皮擦/图钉扇区的选中色
        private void DelSubMenuFillColer(Grid arcMenu)
        {
            // Only Arcs with no Style get the unselected brush. Arcs whose selection is shown
            // through a Style are left untouched.
            foreach (object child in arcMenu.Children)
            {
                Arc arc = child as Arc;
                if (arc != null && arc.Style == null)
                {
                    arc.Fill = this.FindResource("threeSelectMenue") as SolidColorBrush;
                }
            }
        }

        private void HandleEraserMenuClicked(Arc arc)
        {
            // The cast requires the Arc's parent to be a Grid. Clearing the siblings before
            // filling the clicked arc keeps one eraser sector selected per grid.
            DelSubMenuFillColer((Grid)arc.Parent);
            arc.Fill = (Brush)new BrushConverter().ConvertFrom("#CC1E90FF");
            if (this.EraserMenuClicked != null)
            {
                // The Tag is parsed case-sensitively and only when a handler is attached, so an
                // unsubscribed event never evaluates it.
                this.EraserMenuClicked((MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), arc.Tag as string));
            }
        }

        private void HandelPushpinMenuClicked(Arc arc)
        {
            // Same single-selection rule as the eraser, applied within the pushpin grid.
            DelSubMenuFillColer((Grid)arc.Parent);
            arc.Fill = (Brush)new BrushConverter().ConvertFrom("#CC1E90FF");
            if (this.PushpinMenuClicked != null)
            {
                this.PushpinMenuClicked((MainMenusTypes)Enum.Parse(typeof(MainMenusTypes), arc.Tag as string));
            }
        }

        // 单击 logo 显示/隐藏菜单，500 毫秒内再次单击为双击
        private void ShowOperator()
        {
            // The first click in a window toggles the menu and starts the reset timer. Every later
            // click before the reset, including a third, raises LogoClicked without toggling.
            mMouseClickCount++;
            if (mMouseClickCount > 1)
            {
                if (this.LogoClicked != null)
                {
                    this.LogoClicked();
                }
                return;
            }

            // IsBackground keeps the waiting thread from holding the process open at shutdown.
            new Thread(ShowOperatorMouseClickAction) { IsBackground = true }.Start();
            // Both grids always take the same visibility, toggled from gridArc's current state.
            Visibility visibility = gridArc.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
            gridArc.Visibility = visibility;
            gridImage.Visibility = visibility;
        }

        private void SwitchMainMenusEvents(MainMenusTypes swtichEnum)
        {
            // The Pencil, Highlight and Pushpin types forward the enum value to their sub-menu
            // event. The Capture, BookMark and Spotlight types raise argument-less events. Any
            // other value is ignored.
            switch (swtichEnum)
            {
                case MainMenusTypes.PencilType:
                    if (this.PencilMenuClicked != null)
                    {
                        this.PencilMenuClicked(swtichEnum);
                    }
                    break;
                case MainMenusTypes.HighlightType:
                    if (this.HighlightMenuClicked != null)
                    {
                        this.HighlightMenuClicked(swtichEnum);
                    }
                    break;
                case MainMenusTypes.PushpinType:
                    if (this.PushpinMenuClicked != null)
                    {
                        this.PushpinMenuClicked(swtichEnum);
                    }
                    break;
                case MainMenusTypes.CaptureType:
                    if (this.CaptureMenuClicked != null)
                    {
                        RaiseCaptureMenuClicked();
                    }
                    break;
                case MainMenusTypes.BookMarkType:
                    if (this.BookMarkMenuClicked != null)
                    {
                        RaiseBookMarkMenuClicked();
                    }
                    break;
                case MainMenusTypes.SpotlightType:
                    if (this.SpotlightMenuClicked != null)
                    {
                        RaiseSpotlightMenuClicked();
                    }
                    break;
            }
        }

        /// <summary>
        /// Invokes the delegate without its own null check. This is safe only because
        /// SwitchMainMenusEvents checks for a subscriber before calling.
        /// </summary>
        private void RaiseCaptureMenuClicked()
        {
            CaptureMenuClicked();
        }

        private void RaiseBookMarkMenuClicked()
        {
            BookMarkMenuClicked();
        }

        private void RaiseSpotlightMenuClicked()
        {
            SpotlightMenuClicked();
        }
    }
}
