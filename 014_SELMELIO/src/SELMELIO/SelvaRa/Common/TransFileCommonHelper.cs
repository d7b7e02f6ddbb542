using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SELMELIO.SelvaRa.Common
{
    public class TransFileCommonHelper
    {
        private HttpHelper mHttpOper;
        private static TransFileCommonHelper _Instance;

        public TransFileCommonHelper()
        {
        }

        public bool DownloadFile(TransferFileModel transFileMdl, TransportInfo transInfo = null)
        {

            return true;
        }

        public bool DownloadFileFromUrl(TransferFileModel transFileMdl)
        {

            return true;
        }

        public bool UploadFile(TransferFileModel transFileMdl, DeviceModel device = null)
        {

            return true;
        }

        public Tuple<bool, string> UploadFile1(TransferFileModel transFileMdl, DeviceModel device = null)
        {
            bool isSuccess = true;
            string message = null;

            return new Tuple<bool, string>(isSuccess, message);
        }

        public static string GetResUrl(DeviceFlags device, string fileName)
        {

            return null;

        }

        /// <summary>
        /// 移除指定的设备
        /// </summary>
        static void RevmoveDeices(List<DeviceModel> lstRemove)
        {
        }
    }
}
