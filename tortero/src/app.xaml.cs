using System.Windows;

namespace IxneRix
{
    /// <summary>
    /// app.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
    }
}
