/*
 * Keeps process-wide registries of server URLs and server device models, one list of each for the
 * five DeviceFlags categories handled here. The static constructor creates all ten lists before
 * any member runs, so the getters and the Append, Get, Remove and Clear methods never meet a null
 * list. Every method picks its list with a switch on DeviceFlags, and a flag outside the five
 * cases changes no list. Append methods also write an Info log entry, and Get methods hand back
 * either the shared list or a reversed copy.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// With OptIn, Newtonsoft.Json considers only members marked [JsonProperty], so the private
    /// backing lists, which carry no attribute, are left out.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class RequestUrls
    {
        #region Service Url List

        /// <summary>
        /// 中心素材服务地址
        /// </summary>
        private static List<string> mCentralMaterialSrvUrls;

        /// <summary>
        /// 中心资源服务地址 
        /// </summary>
        private static List<string> mCentralResourcesSrvUrls;

        /// <summary>
        /// 中心用户资源服务地址
        /// </summary>
        private static List<string> mCentralUserResourceSrvUrls;

        /// <summary>
        /// 中心图片资源服务地址
        /// </summary>
        private static List<string> mCentralImageSrvUrls;

        /// <summary>
        /// 上传资源服务地址
        /// </summary>
        private static List<string> mResourceUploaderSrvUrls;

        /// <summary>
        /// 中心素材服务地址
        /// </summary>
        [JsonProperty]
        public static List<string> CentralMaterialSrvUrls
        {
            // Returns the live shared list rather than a copy, so a caller adding to or removing
            // from it changes what every later lookup sees.
            get { return mCentralMaterialSrvUrls; }
        }

        /// <summary>
        /// 中心资源服务地址 
        /// </summary>
        [JsonProperty]
        public static List<string> CentralResourcesSrvUrls
        {
            get { return mCentralResourcesSrvUrls; }
        }

        /// <summary>
        /// 中心用户资源服务地址
        /// </summary>
        [JsonProperty]
        public static List<string> CentralUserResourceSrvUrls
        {
            get { return mCentralUserResourceSrvUrls; }
        }

        /// <summary>
        /// 中心图片资源服务地址
        /// </summary>
        [JsonProperty]
        public static List<string> CentralImageSrvUrls
        {
            get { return mCentralImageSrvUrls; }
        }

        /// <summary>
        /// 上传资源服务地址
        /// </summary>
        [JsonProperty]
        public static List<string> ResourceUploaderSrvUrls
        {
            get { return mResourceUploaderSrvUrls; }
        }
        #endregion

        #region Service Device List

        /// <summary>
        /// 中心素材设备列表
        /// </summary>
        private static List<DeviceModel> mCentralMaterialDevices;

        /// <summary>
        /// 中心资源设备列表
        /// </summary>
        private static List<DeviceModel> mCentralResourcesDevices;

        /// <summary>
        /// 中心用户资源设备列表
        /// </summary>
        private static List<DeviceModel> mCentralUserResourceDevices;

        /// <summary>
        /// 中心图片资源设备列表
        /// </summary>
        private static List<DeviceModel> mCentralImageDevices;

        /// <summary>
        /// 上传资源设备列表
        /// </summary>
        private static List<DeviceModel> mResourceUploaderDevices;

        /// <summary>
        /// 中心素材设备列表
        /// </summary>
        [JsonProperty]
        public static List<DeviceModel> CentralMaterialDevices
        {
            // Like the URL getters, this hands out the stored device list itself, so edits through
            // this reference change the registry used by GetWebDevices and RemoveDevices.
            get { return mCentralMaterialDevices; }
        }

        /// <summary>
        /// 中心资源设备列表
        /// </summary>
        [JsonProperty]
        public static List<DeviceModel> CentralResourcesDevices
        {
            get { return mCentralResourcesDevices; }
        }

        /// <summary>
        /// 中心用户资源设备列表
        /// </summary>
        [JsonProperty]
        public static List<DeviceModel> CentralUserResourceDevices
        {
            get { return mCentralUserResourceDevices; }
        }

        /// <summary>
        /// 中心图片资源设备列表
        /// </summary>
        [JsonProperty]
        public static List<DeviceModel> CentralImageDevices
        {
            get { return mCentralImageDevices; }
        }

        /// <summary>
        /// 上传资源设备列表
        /// </summary>
        [JsonProperty]
        public static List<DeviceModel> ResourceUploaderDevices
        {
            get { return mResourceUploaderDevices; }
        }
        #endregion

        /// <summary>
        /// Runs once, before the first access to any static member, so all ten lists exist and
        /// start empty.
        /// </summary>
        static RequestUrls()
        {
            mCentralMaterialSrvUrls = new List<string>();
            mCentralResourcesSrvUrls = new List<string>();
            mCentralUserResourceSrvUrls = new List<string>();
            mCentralImageSrvUrls = new List<string>();
            mResourceUploaderSrvUrls = new List<string>();

            // The device lists follow the URL lists by category but are filled and emptied
            // separately, and ClearWebDevices empties these five only.
            mCentralMaterialDevices = new List<DeviceModel>();
            mCentralResourcesDevices = new List<DeviceModel>();
            mCentralUserResourceDevices = new List<DeviceModel>();
            mCentralImageDevices = new List<DeviceModel>();
            mResourceUploaderDevices = new List<DeviceModel>();
        }

        #region Service Url Method
        /// <summary>
        /// 追加服务器地址到服务器列表。
        /// </summary>
        /// <param name="devFlag">服务器设备标识。</param>
        /// <param name="webSrvUrl">服务器地址。</param>
        public static void AppendWebSrvUrl(DeviceFlags devFlag, string webSrvUrl)
        {
            // List.Add accepts duplicates and null, so appending the same URL twice stores it
            // twice.
            switch (devFlag)
            {
                case DeviceFlags.CentralMaterialSrv:
                    mCentralMaterialSrvUrls.Add(webSrvUrl);
                    break;
                case DeviceFlags.CentralResourcesSrv:
                    mCentralResourcesSrvUrls.Add(webSrvUrl);
                    break;
                case DeviceFlags.CentralUserResourcesSrv:
                    mCentralUserResourceSrvUrls.Add(webSrvUrl);
                    break;
                case DeviceFlags.CentralImageSrv:
                    mCentralImageSrvUrls.Add(webSrvUrl);
                    break;
                case DeviceFlags.ResourceUploaderSrv:
                    mResourceUploaderSrvUrls.Add(webSrvUrl);
                    break;
            }
            // This logs even when devFlag matched no case and nothing was stored.
            LogHelper.mLoggerDev.WriteObject(LogLevel.Info, devFlag, webSrvUrl);
        }

        /// <summary>
        /// 获得服务器地址列表。
        /// </summary>
        /// <param name="devFlag">服务器设备标识。</param>
        /// <param name="isReverse">是否反序遍历。</param>
        /// <returns>服务器地址列表。</returns>
        public static List<string> GetWebSrvUrls(DeviceFlags devFlag, bool isReverse)
        {
            // This fresh empty list is what callers get back for a flag that matches none of the
            // five cases.
            List<string> lstSrvUrl = new List<string>();
            switch (devFlag)
            {
                case DeviceFlags.CentralMaterialSrv:
                    lstSrvUrl = mCentralMaterialSrvUrls;
                    break;
                case DeviceFlags.CentralResourcesSrv:
                    lstSrvUrl = mCentralResourcesSrvUrls;
                    break;
                case DeviceFlags.CentralUserResourcesSrv:
                    lstSrvUrl = mCentralUserResourceSrvUrls;
                    break;
                case DeviceFlags.CentralImageSrv:
                    lstSrvUrl = mCentralImageSrvUrls;
                    break;
                case DeviceFlags.ResourceUploaderSrv:
                    lstSrvUrl = mResourceUploaderSrvUrls;
                    break;
            }

            // Reversing a copy keeps the stored order: with [A, B, C] stored, a reverse call
            // returns a new [C, B, A] while the registry still reads [A, B, C].
            if (isReverse)
            {
                //反序遍历
                lstSrvUrl = new List<string>(lstSrvUrl);
                lstSrvUrl.Reverse();
                return lstSrvUrl;
            }
            else
            {
                // Returns the shared list itself, not a copy, so changes made by the caller reach
                // the registry.
                return lstSrvUrl;
            }
        }

        /// <summary>
        /// 移除指定的服务器地址。
        /// </summary>
        /// <param name="devFlag">服务器设备标识。</param>
        /// <param name="webSrvUrl">服务器地址。</param>
        public void RemoveServerUrl(DeviceFlags devFlag, string webSrvUrl)
        {
            // Unlike its siblings this is an instance member, so it needs a RequestUrls object,
            // yet it edits the same static lists.
            switch (devFlag)
            {
                case DeviceFlags.CentralMaterialSrv:
                    // List.Remove drops only the first equal entry, so a URL appended twice
                    // remains once after one call, and an absent URL leaves the list unchanged.
                    mCentralMaterialSrvUrls.Remove(webSrvUrl);
                    break;
                case DeviceFlags.CentralResourcesSrv:
                    mCentralResourcesSrvUrls.Remove(webSrvUrl);
                    break;
                case DeviceFlags.CentralUserResourcesSrv:
                    mCentralUserResourceSrvUrls.Remove(webSrvUrl);
                    break;
                case DeviceFlags.CentralImageSrv:
                    mCentralImageSrvUrls.Remove(webSrvUrl);
                    break;
                case DeviceFlags.ResourceUploaderSrv:
                    mResourceUploaderSrvUrls.Remove(webSrvUrl);
                    break;
            }
        }
        #endregion

        #region Service Device Method
        /// <summary>
        /// 追加设备到服务器列表。
        /// </summary>
        /// <param name="devFlag">服务器设备标识。</param>
        /// <param name="devMdl">设备模型。</param>
        public static void AppendWebDevice(DeviceFlags devFlag, DeviceModel devMdl)
        {
            // The log text is prepared before the switch: a null device is logged as "empty" and
            // is still added to the chosen list.
            string devModelStr = devMdl == null ? "empty" : devMdl.ToJson();
            switch (devFlag)
            {
                case DeviceFlags.CentralMaterialSrv:
                    mCentralMaterialDevices.Add(devMdl);
                    break;
                case DeviceFlags.CentralResourcesSrv:
                    mCentralResourcesDevices.Add(devMdl);
                    break;
                case DeviceFlags.CentralUserResourcesSrv:
                    mCentralUserResourceDevices.Add(devMdl);
                    break;
                case DeviceFlags.CentralImageSrv:
                    mCentralImageDevices.Add(devMdl);
                    break;
                case DeviceFlags.ResourceUploaderSrv:
                    mResourceUploaderDevices.Add(devMdl);
                    break;
            }
            // This is logged whether or not devFlag matched a case.
            LogHelper.mLoggerDev.WriteObject(LogLevel.Info, devFlag, devModelStr);
        }

        /// <summary>
        /// 获得网站设备列表。
        /// </summary>
        /// <param name="devFlag">服务器设备标识。</param>
        /// <param name="isReverse">是否反序遍历。</param>
        /// <returns>服务器设备列表。</returns>
        public static List<DeviceModel> GetWebDevices(DeviceFlags devFlag, bool isReverse)
        {
            // Returned unchanged when devFlag matches no case, giving the caller an empty list
            // that is not shared.
            List<DeviceModel> lstSrvUrl = new List<DeviceModel>();
            switch (devFlag)
            {
                case DeviceFlags.CentralMaterialSrv:
                    lstSrvUrl = mCentralMaterialDevices;
                    break;
                case DeviceFlags.CentralResourcesSrv:
                    lstSrvUrl = mCentralResourcesDevices;
                    break;
                case DeviceFlags.CentralUserResourcesSrv:
                    lstSrvUrl = mCentralUserResourceDevices;
                    break;
                case DeviceFlags.CentralImageSrv:
                    lstSrvUrl = mCentralImageDevices;
                    break;
                case DeviceFlags.ResourceUploaderSrv:
                    lstSrvUrl = mResourceUploaderDevices;
                    break;
            }

            // This is the same copy-then-reverse step as in GetWebSrvUrls, so a reverse request
            // never flips the stored device order.
            if (isReverse)
            {
                //反序遍历
                lstSrvUrl = new List<DeviceModel>(lstSrvUrl);
                lstSrvUrl.Reverse();
                return lstSrvUrl;
            }
            else
            {
                // Returns the stored list itself, so the Contains extension and any caller edits
                // act on the live registry.
                return lstSrvUrl;
            }
        }

        /// <summary>
        /// 移除指定网站设备列表。
        /// </summary>
        /// <param name="devFlag">服务器设备标识。</param>
        /// <param name="devicesId">设备标识。</param>
        public static void RemoveDevices(DeviceFlags devFlag, string devicesId)
        {
            // Matching is by DeviceIdentifier with ordinal string equality, the same key the
            // Contains extension uses.
            switch (devFlag)
            {
                case DeviceFlags.CentralMaterialSrv:
                    // RemoveAll drops every entry with that identifier, so one call removes
                    // duplicates left by repeated AppendWebDevice calls, unlike RemoveServerUrl.
                    mCentralMaterialDevices.RemoveAll(o => o.DeviceIdentifier == devicesId);
                    break;
                case DeviceFlags.CentralResourcesSrv:
                    mCentralResourcesDevices.RemoveAll(o => o.DeviceIdentifier == devicesId);
                    break;
                case DeviceFlags.CentralUserResourcesSrv:
                    mCentralUserResourceDevices.RemoveAll(o => o.DeviceIdentifier == devicesId);
                    break;
                case DeviceFlags.CentralImageSrv:
                    mCentralImageDevices.RemoveAll(o => o.DeviceIdentifier == devicesId);
                    break;
                case DeviceFlags.ResourceUploaderSrv:
                    mResourceUploaderDevices.RemoveAll(o => o.DeviceIdentifier == devicesId);
                    break;
            }
        }

        /// <summary>
        /// 移除指定设备列表缓存。
        /// </summary>
        public static void ClearWebDevices()
        {
            // Only the device lists are emptied, and the URL lists keep their entries. The lists
            // stay the same objects, so references taken earlier now see them empty.
            mCentralMaterialDevices.Clear();
            mCentralResourcesDevices.Clear();
            mCentralUserResourceDevices.Clear();
            mCentralImageDevices.Clear();
            mResourceUploaderDevices.Clear();
        }
        #endregion
    }
}
