using System.ComponentModel.Composition.Hosting;

namespace SELMELIO.VelmeVel.Common
{
    /// <summary>
    /// 模态页面返回时的回调
    /// </summary>
    public delegate void BackNavigationHandler(params object[] returnVal);

    /// <summary>
    /// 导出服务的容器 (由宿主程序设置)
    /// </summary>
    public static class IoC
    {
        public static CompositionContainer Container { get; set; }
    }
}
