using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using lanvoto.utility;
using SELMELIO.Logs;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.Common
{
    public static class Log
    {
        public static void WriteLog(string msg)
        {
            LogHelper.WriteLog(msg);
        }
    }

    /// <summary>
    /// 本机设备信息 (MAC 地址、设备类型), 随在线配置一同上报
    /// </summary>
    public class DeviceInfo
    {
        public static readonly DeviceInfo Instance = new DeviceInfo();

        public string MacAddress
        {
            get
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.OperationalStatus == OperationalStatus.Up);
                return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
            }
        }

        public string DeviceType
        {
            get { return sdkConstants.c_DeviceType; }
        }
    }

    public static class sdkConstants
    {
        public const string c_DefaultEmptyContent = "{}";
        public const string c_VertionDefault = "0";
        public const string c_DeviceType = "PC";

        /// <summary>
        /// 客户端编号: Config.xml 的 ClientId, 缺省为本机 MAC 地址
        /// </summary>
        public static string GetClientId()
        {
            return ConfigHelper.GetConfigKeyValue("ClientId") ?? DeviceInfo.Instance.MacAddress;
        }
    }

    public static class sdkHelper
    {
        /// <summary>
        /// 在嵌套的 Hashtable 中查找键的值 (先本层, 再逐层向下); 找不到返回 null
        /// </summary>
        public static object FindKeyValueFromHashtable(string key, Hashtable hashtble)
        {
            if (hashtble == null) return null;
            if (hashtble.ContainsKey(key)) return hashtble[key];
            foreach (var child in hashtble.Values.OfType<Hashtable>())
            {
                object value = FindKeyValueFromHashtable(key, child);
                if (value != null) return value;
            }
            return null;
        }
    }

    public class ReturnGetPdpDtpDeviceList
    {
        public bool IsResult { get; set; }
        public object ReturnResult { get; set; }
    }

    /// <summary>
    /// 常量与设备列表的服务端接口 (地址见 WebApiConstants)
    /// </summary>
    public class SdkHelper
    {
        public static readonly SdkHelper Instance = new SdkHelper();

        public T PD_GetConstant<T>(string ids) where T : new()
        {
            string ret = WebRequestHelper.HttpGetRequest(WebApiConstants.GET_CONSTANT_URL + "?ids=" + Uri.EscapeDataString(ids));
            return (string.IsNullOrEmpty(ret) ? default(T) : JsonHelper.DeserializeJsonToObject<T>(ret)) ?? new T();
        }

        public ReturnGetPdpDtpDeviceList PD_GetPdpDtpDeviceList(string clientid)
        {
            string ret = WebRequestHelper.HttpGetRequest(WebApiConstants.GET_DEVICE_LIST_URL + "?clientid=" + Uri.EscapeDataString(clientid ?? ""));
            return string.IsNullOrEmpty(ret) ? null : JsonHelper.DeserializeJsonToObject<ReturnGetPdpDtpDeviceList>(ret);
        }

        public SELMELIO.Models.ResponseResult PD_ClearOnlineConfig(string postJson)
        {
            string ret = HttpHelper.HttpPostAsyncJsonData(ConfigHelper.WebServerUrl.TrimEnd('/') + "/" + WebApiConstants.CLEAR_ONLINE_CONFIG_URL, postJson).Result;
            return (string.IsNullOrEmpty(ret) ? null : JsonHelper.DeserializeJsonToObject<SELMELIO.Models.ResponseResult>(ret)) ?? new SELMELIO.Models.ResponseResult();
        }
    }
}

namespace SELMELIO.Models
{
    public class ResponseResult
    {
        public bool IsResult { get; set; }
        public object ReturnResult { get; set; }
    }
}
