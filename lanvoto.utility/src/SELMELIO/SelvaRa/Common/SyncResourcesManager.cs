/*
 * Exposes a shared SyncResourcesManager through the static Instance property, and through it the
 * upload and download helpers it holds for user resources. The static constructor creates the
 * _lock object before any static member is used.
 */
using SELMELIO.Configuration;
using SELMELIO.Logs;
using SELMELIO.WmTouchDevice;
using lanvoto.models;
using System.Windows.Forms;

namespace SELMELIO.SelvaRa.Common
{
    public class SyncResourcesManager
    {
        private UpLoadHelper uploadhelper;
        private DownloadHelper downloadhelper;
        private static SyncResourcesManager uniqueInstance;
        private static object _lock;

        /// <summary>
        /// Returns the stored instance as it is; the getter creates nothing and takes no lock.
        /// </summary>
        public static SyncResourcesManager Instance
        {
            get
            {
                return uniqueInstance;
            }
        }

        /// <summary>
        /// 下载用户资源管理器
        /// </summary>
        public DownloadHelper LstDownloadUserRes { get { return downloadhelper; } }

        /// <summary>
        /// 上传用户资源管理器
        /// </summary>
        public UpLoadHelper LstUploadUserRes { get { return uploadhelper; } }

        static SyncResourcesManager()
        {
            _lock = new object();
        }
    }
}
