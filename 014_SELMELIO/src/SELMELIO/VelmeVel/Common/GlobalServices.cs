using System;
using SELMELIO.VelmeVel.ViewModels;
using SELMELIO.VelmeVel.Enums;
using SELMELIO.VelmeVel.Frame;
using SELMELIO.VelmeVel.PageSlider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using SELMELIO.VelmeVel.Common;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using SELMELIO.VelmeVel.Enums.WhiteboardPages;
using SELMELIO.VelmeVel.Common.TreeAdvertise;
using System.Windows.Media.Animation;
using SELMELIO.VelmeVel.VideoSerive;
using SELMELIO.VelmeVel.Common.TreeViewHelper;
using System.Windows.Interop;
using SELMELIO.VelmeVel.Common.Print;

namespace SELMELIO.VelmeVel.Common
{
    public abstract class GlobalServices
    {
        public static IModalService ModalService { get { return new Func<IModalService>(delegate()
        {
            IModalService iModalService = null;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                iModalService = IoC.Container.GetExportedValue<IModalService>(); //获取模态窗口服务
            }));
            return iModalService;
        })(); } }//获取模态窗口服务
    }
}
