/*
 * Runs the WPF App.Main, which returns when the app exits, then disposes the SDK context. Any
 * exception is printed and gives exit code 1; otherwise the exit code is 0.
 */
using lanvoto.sdkContext;
using System;
using System.Windows.Threading;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace IxneRix
{
    static class Program
    {
        [STAThread]
        static int Main()
        {
            try
            {
                App.Main();
                SDKContext.Instance.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return 1;
            }
            return 0;
        }
    }
}
