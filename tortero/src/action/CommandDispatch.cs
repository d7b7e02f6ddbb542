/*
 * Routes a command string: "exit" kills every process named weldedex on the UI thread, "debug"
 * shows the current user ID, and "connect" is ignored. Any other command is treated as a book to
 * open for the given user, under a shared static lock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Pipes;
using IxneRix.Common;
using IxneRix.WeldedexApplication;
using Newtonsoft.Json;
using IxneRix.utils;
using SELMELIO.Models;
using System.Diagnostics;
using lanvoto.sdkContext;
using System.Windows.Threading;

namespace IxneRix.action
{
    public class CommandDispatch
    {
        private static Object _lock = new Object();
        /// <summary>
        /// Any other command, including an empty string, is passed on as the book identifier. It
        /// becomes the first argument of openBook.
        /// </summary>
        public void dispatch(string command, string resourceId, string userId, string clientId,int pageNumber)
        {
            if ("exit".Equals(command))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    foreach (var item in Process.GetProcesses())
                    {
                        if (item.ProcessName == "weldedex")
                        {
                            item.Kill();
                        }
                    }
                }));
            }
            else if ("debug".Equals(command))
            {
                MessageBox.Show(AppConstants.USER_ID);
            }
            else if (!"connect".Equals(command))
            {
                this.handle(command, resourceId, userId, clientId, pageNumber);
            }
        }

        private void handle(String command,string resourceId,string userId,string clientId,int pageNumber)
        {
            // The static lock makes the user switch and the book open one step across all
            // instances, so two dispatches cannot interleave and open a book under the other
            // call's user.
            lock (_lock)
            {
                WeldedexAction.currentAction.changeUser(userId, clientId);
                WeldedexAction.currentAction.openBook(command,resourceId,pageNumber);
            }
        }
    }
}
