/*
 * Routes a command string taken from local HTTP requests. "exit" kills processes named weldedex on
 * the UI thread, and "debug" shows AppConstants.USER_ID. Any other value, including null, switches
 * the user and opens a book under a shared lock.
 */
using System;

namespace IxneRix.action
{
    public class CommandDispatch
    {
        /// <summary>
        /// Because this lock is static, handle runs one request at a time across every
        /// CommandDispatch instance and thread.
        /// </summary>
        private static object _lock = new Object();
        public void dispatch(String command, String resourceId, String userId, String clientId, int pageNumber)
        {
            if ("exit".Equals(command))
            {
                // Invoke runs the kill loop on the WPF UI thread and blocks the calling thread
                // until it finishes.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Diagnostics.Process[] process = System.Diagnostics.Process.GetProcesses();
                    foreach (System.Diagnostics.Process p in process)
                    {
                        if (p.ProcessName == "weldedex")
                        {
                            p.Kill();
                        }
                    }
                }));
            }
            else if ("debug".Equals(command))
            {
                System.Windows.MessageBox.Show(AppConstants.USER_ID);
            }
            else
            {
                //触发了教科书打开事件
                handle(command, resourceId, userId, clientId, pageNumber);
            }

        }
        /**
         * 打开 / 改变用户
         * 这里存在竞争：如果正在打开A用户的A书，弹计算器至桌面，关闭计算器，打开B用户的B书， （而此时A书打开）， 
         * 且保证用户的切换，提高功能可靠性。
         * 
         */
        private void handle(String command, String resourceId, String userId, String clientId, int pageNumber) {

            // The lock is held across both calls so that each request's user switch and book open
            // stay paired, and no other request can change the user between them.
            lock (_lock)
            {
                //1.切换用户
                WeldedexAction.currentAction.changeUser(userId, clientId);
                //2.打开新的教材书
                WeldedexAction.currentAction.openBook(command, resourceId, pageNumber);
            }
        }

    }
}
