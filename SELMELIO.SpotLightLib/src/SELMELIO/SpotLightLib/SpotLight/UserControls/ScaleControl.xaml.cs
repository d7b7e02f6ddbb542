/*
 * Wraps a FillCanvas in a Viewbox, which stretches the drawing surface to fit this control.
 */
using System.Windows.Controls;

namespace SELMELIO.SpotLightLib.SpotLight.UserControls
{
    /// <summary>
    /// ScaleControl.xaml 的交互逻辑
    /// </summary>
    public partial class ScaleControl : UserControl
    {
        public ScaleControl()
        {
            InitializeComponent();
        }
    }
}
