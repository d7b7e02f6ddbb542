/*
 * Entry point that lets only one instance run, using a named system mutex. It then runs the WPF
 * app and disposes the SDK context after the app returns. It returns 1 for a second instance or
 * any exception, and 0 otherwise.
 */
using lanvoto.sdkContext;
using System;
using System.Threading;
using System.Windows;

namespace IxneRix
{
  internal static class Program
  {
    private static Mutex mutexSingleton;
    private const string MUTEX_NAME = "7AB8219CDE7B4A09B3D4EAF1505861C1";

    [STAThread]
    private static int Main()
    {
      try
      {
        if (Program.HasRunningApp())
        {
          int num1 = (int) MessageBox.Show("不允许运行多个实例");
          return 1;
        }
        App.Main();
        SDKContext.Instance.Dispose();
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
        return 1;
      }
      return 0;
    }

    private static bool HasRunningApp()
    {
      bool createdNew;
      // The mutex asks for initial ownership; createdNew is false when another process already
      // created this name.
      Program.mutexSingleton = new Mutex(true, "7AB8219CDE7B4A09B3D4EAF1505861C1", out createdNew);
      return !createdNew;
    }
  }
}
