/*
 * Describes one usage-tracking message. The constructor fills fixed client defaults, a fresh
 * window id and the application version, and leaves per-visit fields such as the start and end
 * times and URLs empty for callers to set. Extra key-value details go into e_info through AddInfo,
 * which keeps the first value given for each key.
 */
using System;
using System.Collections.Generic;
using WELDEDEX.TeacherSpace.Common.HelperCommon;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class BigMessage
    {
        /// <summary>
        /// 应用程序
        /// </summary>
        public string app { get; set; }
        /// <summary>
        /// 操作系统
        /// </summary>
        public string os { get; set; }
        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string os_vs { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string dev { get; set; }
        /// <summary>
        /// 设备唯一Id，app安装在电视盒子的情况下是盒子网卡的MAC地址
        /// </summary>
        public string mc_id { get; set; }
        /// <summary>
        /// 设备的IP 地址。如果是电视盒子或者接入多个板子的电视，就是外网IP地址
        /// </summary>
        public string ip { get; set; }
        /// <summary>
        /// 设备网络环境，wifi/以太网/无线网
        /// </summary>
        public string n_tp { get; set; }
        /// <summary>
        /// 详细设备硬件类型，和设备型号
        /// </summary>
        public string s_hw { get; set; }
        /// <summary>
        /// 浏览器名称，如果不是web应用就为空
        /// </summary>
        public string bro { get; set; }
        /// <summary>
        /// 浏览器版本号，如果不是web应用就为空
        /// </summary>
        public string bro_vs { get; set; }
        /// <summary>
        /// 窗口ID。应用内同一个窗口内的一次访问维一的UUID
        /// </summary>
        public string w_id { get; set; }
        /// <summary>
        /// 应用类别
        /// </summary>
        public string p_n { get; set; }
        /// <summary>
        /// 应用版本号，唯一
        /// </summary>
        public string v_c { get; set; }
        /// <summary>
        /// 埋点系统版本号
        /// </summary>
        public string m_vsc { get; set; }
        /// <summary>
        /// 本模块访问时间
        /// </summary>
        public string s_t { get; set; }
        /// <summary>
        /// 本模块访问退出时间
        /// </summary>
        public string e_t { get; set; }
        /// <summary>
        /// 本模块访问的URL
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 父模块访问的URL
        /// </summary>
        public string p_url { get; set; }
        /// <summary>
        /// 对于web应用，这个字段采用浏览器UA的格式。如果是非web应用，采用应用内定义的，由页面之间引用来源，由多个节点组成，每个节点是一个URL或者是一个自定义名称
        /// </summary>
        public string md_tp { get; set; }

        /// <summary>
        /// A public field rather than a property, created empty with each message; AddInfo is the
        /// only member here that writes to it, but outside code can also reach the dictionary
        /// directly.
        /// </summary>
        public Dictionary<string, string> e_info = new Dictionary<string, string>();

        public BigMessage()
        {
            app = "pc";
            os = "windows";
            os_vs = "";
            dev = "pc";
            mc_id = "";
            ip = "";
            n_tp = "";
            s_hw = "";
            bro = "chrome";
            bro_vs = "88.2.90";
            // The "N" format gives 32 hex digits with no hyphens. A new value is drawn for every
            // BigMessage, so two messages built for the same window get different ids unless a
            // caller copies one across.
            w_id = Guid.NewGuid().ToString("N");
            p_n = "weldedex_course_teacher";
            // Read from the shared application version constant, so it follows each build without
            // edits here.
            v_c = AppVersion.VERSION_CODE;
            m_vsc = "2.0";
            s_t = "";
            e_t = "";
            url = "";
            p_url = "";
            md_tp = "";
        }

        /// <summary>
        /// Adds a detail only when the key is new, so a second call with the same key is ignored
        /// and the first value wins: AddInfo("courseId", "a") followed by AddInfo("courseId", "b")
        /// leaves "a". A null key makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public void AddInfo(string key, string value)
        {
            if (!e_info.ContainsKey(key))
            {
                e_info.Add(key, value);
            }
        }
    }
}
