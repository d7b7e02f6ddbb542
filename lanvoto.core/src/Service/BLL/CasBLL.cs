using System;
using System.Net;
using System.Text;
using lanvoto.core.Config;
using lanvoto.core.ConstVar;
using lanvoto.core.HttpModel.Response;
using Newtonsoft.Json;
using SELMELIO.Logs;

namespace lanvoto.core.Service.BLL
{
    /// <summary>章节信息服务(ViewVar.CasBaseURL)：章节的资源与书的章节树(JSON)</summary>
    public static class CasBLL
    {
        /// <summary>章节的资源；服务无法连接或无应答时各列表为空</summary>
        public static ChapterInfoResourceV3 GetChapterInfoResourceV3(ChapterInfoV3Param param)
        {
            var res = Get<ChapterInfoResourceV3>("cas/getChapterInfoResourceV3?chapter_id=" + Uri.EscapeDataString(param.chapter_id ?? "")
                + "&get_classs=" + param.get_classs + "&get_phase=" + param.get_phase);
            return res != null && res.data != null ? res : new ChapterInfoResourceV3();
        }

        /// <summary>打开的书(SDKRuntime BookingID)的章节树，服务失败时为null</summary>
        public static ChapterInfoWithTree GetChapterInfoTree()
        {
            var res = Get<ChapterInfoWithTree>("cas/getChapterInfoTree?book_id=" + Uri.EscapeDataString(SDKRuntime.Instance.BookingID ?? ""));
            return res != null && res.data != null ? res : null;
        }

        /// <summary>GET ViewVar.CasBaseURL下的路径并读为T，失败时为null(记录日志)</summary>
        public static T Get<T>(string path) where T : class
        {
            string url = ViewVar.CasBaseURL.TrimEnd('/') + "/" + path;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return JsonConvert.DeserializeObject<T>(client.DownloadString(url));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("GET " + url + " failed: " + ex.Message);
                return null;
            }
        }
    }
}
