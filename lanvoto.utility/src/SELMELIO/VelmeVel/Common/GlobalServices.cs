/*
 * Resolves the modal window service from the IoC container on every read of the property. The
 * lookup runs through the application's UI dispatcher, so a caller on any thread gets the instance
 * back synchronously.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using SELMELIO.VelmeVel.Common;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace SELMELIO.VelmeVel.Common
{
    public abstract class GlobalServices
    {
        public static IModalService ModalService { get { return new Func<IModalService>(delegate()
        {
            IModalService iModalService = null;
            // Dispatcher.Invoke blocks until the delegate has run, so iModalService is already
            // assigned when it is returned.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate()
            {
                iModalService = IoC.Container.GetExportedValue<IModalService>(); //获取模态窗口服务
            }));
            return iModalService;
        })(); } }//获取模态窗口服务
    }
}
