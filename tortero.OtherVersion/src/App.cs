using SELMELIO.Logs;
using SELMELIO.OsInfo;
using SELMELIO.Windows;
using IxneRix.action;
using IxneRix.updater;
using lanvoto.reader.View.Textbook;
using lanvoto.sdkContext;
using lanvoto.utility;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using SELMELIO.SelvaRa.Common;

namespace IxneRix
{
  /// <summary>
  /// App.xaml 的交互逻辑
  /// </summary>
  public class App : Application
  {
    private bool _contentLoaded;

    protected override void OnStartup(StartupEventArgs e)
    {
      if (e.Args.Length != 0)
      {
        string[] strArray = e.Args[0].Split('/');
        AppConstants.BOOK_ID = strArray[2];
        AppConstants.USER_ID = strArray[3];
        AppConstants.RESOURCE_ID = strArray[4];
        AppConstants.ENV = strArray[5];
        AppConstants.USER_ID_WELDEDEX = strArray[6];
        AppConstants.CLIENT_ID = strArray[7];
        AppConstants.ORDER_TYPE = "product";
        if (((IEnumerable<string>) strArray).Count<string>() == 9)
          AppConstants.PAGE_NUMBER = Convert.ToInt32(strArray[8]);
        Updater.CheckUpdateStatus();
      }
      else
      {
        int num = (int) MessageBox.Show("请从浏览器打开");
        Application.Current.Shutdown();
        return;
      }
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.CurrentDomain_UnhandledException);
      this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.App_DispatcherUnhandledException);
      string configKeyValue1 = string.Empty;
      string configKeyValue2 = string.Empty;
      try
      {
        configKeyValue1 = !"product".Equals(AppConstants.ORDER_TYPE) ? ConfigHelper.GetConfigKeyValue("testHost") : ConfigHelper.GetConfigKeyValue("productHost");
        configKeyValue2 = ConfigHelper.GetConfigKeyValue("httpMode");
        if (string.IsNullOrEmpty(configKeyValue1) || string.IsNullOrEmpty(configKeyValue2))
        {
          int num = (int) MessageBox.Show("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点");
          Application.Current.Shutdown();
          return;
        }
        if (!configKeyValue1.EndsWith("/"))
          configKeyValue1 += "/";
        AppConstants.SERVER_URL = configKeyValue1 + AppConstants.SERVER_URL;
        AppConstants.LOGIN_URL = configKeyValue1 + AppConstants.LOGIN_URL;
      }
      catch (Exception ex)
      {
        LogHelper.Instance.Error("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点,错误详情：" + ex.ToString());
        int num = (int) MessageBox.Show("读取配置文件失败，请检查配置项中是否有host节点和httpMode节点");
        Application.Current.Shutdown();
        return;
      }
      if (string.IsNullOrEmpty(AppConstants.CLIENT_ID))
        throw new Exception("请在配置文件中填写正确的clientid");
      lanvoto.utility.WebApiConstants.HTTPMODE = configKeyValue2;
      SDKContext.Instance.Init(AppConstants.SERVER_URL, AppConstants.CLIENT_ID, System.Environment.OSVersion.IsLessThan(OsVersion.Win10), "161");
      this.Dispatcher.Invoke((Action) (() =>
      {
        WeldedexAction bookAction = new WeldedexAction();
        bookAction.login();
        bookAction.openBook(AppConstants.BOOK_ID, AppConstants.RESOURCE_ID, AppConstants.PAGE_NUMBER);
      }));
      base.OnStartup(e);
    }

    private void App_LoadCompleted(object sender, NavigationEventArgs e)
    {
      this.Dispatcher.Invoke((Action) (() => BaseBookReader.Instance.InitPdfSdkOnStartup()));
    }

    private void App_DispatcherUnhandledException(
      object sender,
      System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
      e.Handled = true;
      System.Console.WriteLine((object) e.Exception?.ToString());
      int num = (int) MessageBox.Show(e.Exception?.ToString());
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      System.Console.WriteLine(e.ExceptionObject?.ToString());
      int num = (int) MessageBox.Show(e.ExceptionObject?.ToString());
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      this.Startup += new StartupEventHandler(this.Application_Startup);
      Application.LoadComponent((object) this, new Uri("/tortero;component/app.xaml", UriKind.Relative));
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [STAThread]
    public static void Main()
    {
      SplashScreen splashScreen = new SplashScreen("loading.png");
      splashScreen.Show(true);
      App app = new App();
      app.InitializeComponent();
      app.Run();
    }
  }
}
