/*
 * Downloads a user's avatar on a BackgroundWorker and, when the work completes, passes the saved
 * path to the SetUserPhotoCallBack delegate. Each call creates a new worker in mWorkerUpdate and
 * runs DownloadHelper.DownloadFileSync on it. On completion it invokes the callback only if a
 * result was produced and a callback is set, then disposes the worker held in that field.
 */
using System;
using System.ComponentModel;
using SELMELIO.Models;
using SELMELIO.Logs.LogTools;
using SELMELIO.Utilities;
using SELMELIO.Enums;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    ///  下载用户授权的头像图片。无特殊的业务逻辑，直接使用 DownloadHelper 里面的工具进行下载实现
    /// </summary>
    public class DownloadUuserPhotoHelper
    {
        #region 私有成员
        private BackgroundWorker mWorkerUpdate = null;
        private SetUserPhoto nh = null;

        #endregion
        #region 属性定义

        /// <summary>
        /// 设置用户头像的回调
        /// </summary>
        public SetUserPhoto SetUserPhotoCallBack
        {
            get { return nh; }
            set { nh = value; }
        }
        #endregion
         #region 构造函数

        public DownloadUuserPhotoHelper()
        {
        }
         #endregion
        #region 公共成员方法
         
        /// <summary>
        ///  下载头像
        /// </summary>
        /// <param name="strPhotoPath"></param>
        public void DownloadUuserPhotoAsync(string strPhotoPath)
        {
            // An empty path starts no worker; a null path throws here.
            if (strPhotoPath.Length > 0)
            {
                mWorkerUpdate = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = false };
                //线程执行的函数绑定
                mWorkerUpdate.DoWork += mWorkerUpdate_DoWork;
                //回调函数的绑定
                mWorkerUpdate.RunWorkerCompleted += mWorkerUpdate_RunWorkerCompleted;
                //执行线程
                mWorkerUpdate.RunWorkerAsync(strPhotoPath);
            }
        }
        #endregion

        #region 私有成员方法
            /// <summary>
            /// 异步下载文件
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void mWorkerUpdate_DoWork(object sender, DoWorkEventArgs e)
            {
                try
                {
                    ///获取到图片地址
                    string strPhotoPath = (string)e.Argument;
                    SELMELIO.SelvaRa.Common.DownloadHelper objectDown = new DownloadHelper();
                    // The result is set only if DownloadFileSync calls the lambda with a path;
                    // otherwise it stays null and no callback runs.
                    objectDown.DownloadFileSync(strPhotoPath, SelvaRaMain.UserPhotoDownloadPath, true, false, DeviceFlags.Win, true, photoPath => e.Result = photoPath);
                    
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed, so e.Error stays null and only a
                    // missing result stops the callback.
                    DUtility.Util.WriteLog(ex);
                }
            }

            /// <summary>
            /// 执行线程完成，用于收尾工作
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void mWorkerUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                //下载成功则通知界面设置头像
                if (e.Error == null && e.Result != null && nh != null)
                {
                    // RunWorkerCompleted is raised on the thread that started the worker when that
                    // thread has a synchronization context, such as the UI thread, so the callback
                    // can update the interface.
                    nh((string)e.Result);
                }
                mWorkerUpdate.Dispose();
            }
        #endregion
    }
}
