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
    /// <summary>Chapter info service (ViewVar.CasBaseURL): a chapter's resources and a book's chapter tree, as JSON.</summary>
    public static class CasBLL
    {
        /// <summary>The chapter's resources; lists are empty when the service cannot be reached or answers nothing.</summary>
        public static ChapterInfoResourceV3 GetChapterInfoResourceV3(ChapterInfoV3Param param)
        {
            var res = Get<ChapterInfoResourceV3>("cas/getChapterInfoResourceV3?chapter_id=" + Uri.EscapeDataString(param.chapter_id ?? "")
                + "&get_classs=" + param.get_classs + "&get_phase=" + param.get_phase);
            return res != null && res.data != null ? res : new ChapterInfoResourceV3();
        }

        /// <summary>The chapter tree of the open book (SDKRuntime BookingID); null when the service fails.</summary>
        public static ChapterInfoWithTree GetChapterInfoTree()
        {
            var res = Get<ChapterInfoWithTree>("cas/getChapterInfoTree?book_id=" + Uri.EscapeDataString(SDKRuntime.Instance.BookingID ?? ""));
            return res != null && res.data != null ? res : null;
        }

        /// <summary>GET of a path under ViewVar.CasBaseURL read as T; null (logged) on failure.</summary>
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
