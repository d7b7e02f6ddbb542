/*
 * Reads and writes attributes on the appSettings root element of Config.xml in the application's
 * base directory, which serves as a flat key-value store. GetKeyValue backs GetConfigKeyValue,
 * GetEnableSyncYunResource and the WebServerUrl getter, and it reads the file fresh on every call.
 * UpdateKeyValue and UpdateConfigKeyValue write into the same file and do nothing when it does not
 * exist.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace SELMELIO.SelvaRa.Common
{
    public class ConfigHelper
    {
        /// <summary>
        /// 迅读Web服务器地址
        /// </summary>
        private static String _WebServerUrl;

        /// <summary>
        /// 单点登录服务地址
        /// </summary>
        public static String WebServerUrl
        {
            get
            {
                // Precedence is a value assigned through the setter, then the WebServerUrl
                // attribute in Config.xml, then the loopback default. Until the setter assigns a
                // non-null value, every read goes to disk.
                return _WebServerUrl ?? ConfigHelper.GetConfigKeyValue("WebServerUrl") ?? "http://127.0.0.1/";
            }
            set
            {
                ConfigHelper._WebServerUrl = value;
            }
        }
       

        /// <summary>
        /// 更新配置项
        /// </summary>
        /// <param name="key">配置项Key</param>
        /// <param name="value">配置项value</param>
        public static void UpdateKeyValue(string key, string value, bool isLocalConfig = false)
        {
            string fileName = AppDomain.CurrentDomain.BaseDirectory + "Config.xml";
            if (isLocalConfig)
            {
                fileName = AppDomain.CurrentDomain.BaseDirectory + "Config.xml";
            }
            if (File.Exists(fileName) == true)
            {
                XDocument xDoc;
                XElement xElement;
                // The read stream is disposed before Save, because writing to the path while this
                // FileStream still holds it open would conflict. SetAttributeValue adds the key if
                // it is missing and replaces its value otherwise.
                using (System.IO.Stream stream = new FileStream(fileName, System.IO.FileMode.Open))
                {
                    xDoc = XDocument.Load(stream);
                    xElement = xDoc.Element(AppSettingsKeyName);
                    xElement.SetAttributeValue(key, value);
                }
                xDoc.Save(fileName);
            }
        }

        public static void UpdateConfigKeyValue(string key, string value)
        {
            UpdateKeyValue(key, value, true);
        }

        /// <summary>
        /// 读取配置项
        /// </summary>
        /// <param name="key">配置项Key</param>
        /// <returns></returns>
        public static string GetKeyValue(string key)
        {
            string fileName = AppDomain.CurrentDomain.BaseDirectory + "Config.xml";
            if (File.Exists(fileName))
            {
                XDocument xDocument;
                // FileShare.ReadWrite lets this read succeed while another handle has the file
                // open for writing.
                using (System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    xDocument = XDocument.Load(stream);
                }
                XElement xElement = xDocument.Element(AppSettingsKeyName);

                // The first matching attribute wins. A key matches by local name, and a key
                // written in the expanded "{namespace}name" form also matches unless that
                // namespace is localConfig. A missing file or no match returns null.
                foreach (XAttribute attribute in xElement.Attributes())
                {
                    if (attribute.Name.LocalName == key)
                    {
                        return attribute.Value;
                    }
                    else if (attribute.Name.ToString() == key && attribute.Name.Namespace != "localConfig")
                    {
                        return attribute.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 是否同步云资源 (Config.xml 的 EnableSyncYunResource, 默认否)
        /// </summary>
        public static bool GetEnableSyncYunResource()
        {
            bool enable;
            // A missing, unreadable or non-boolean value gives false. bool.TryParse ignores case
            // and surrounding whitespace, so "TRUE" enables the option while "1" does not.
            return bool.TryParse(GetKeyValue("EnableSyncYunResource"), out enable) && enable;
        }

        public static string GetConfigKeyValue(string key)
        {
            return GetKeyValue(key);
        }

        /// <summary>
        /// 配置节点名称
        /// </summary>
        public static readonly string RemindSyncResKeyName = "RemindSyncRes";

        /// <summary>
        /// 配置节点名称
        /// </summary>
        public static readonly string AppSettingsKeyName = "appSettings";

        private static object objLock = new object();
    }
}
