using System.Configuration;
using SELMELIO.Common;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Models;
using lanvoto.utility.QueryCondition;
using SQLite;

namespace lanvoto.models.BooksStructure.LantevanBookChapters
{
    /// <summary>教材下载中尚需获取资源的章节(OperatType不为0)，表TransferChaptersRecord</summary>
    [Table("TransferChaptersRecord")]
    public class TransferChaptersModel
    {
        public string UserId { get; set; }
        public string TBId { get; set; }
        public string tbCnChapterId { get; set; }
        public int OperatType { get; set; }

        /// <summary>将章节的资源标为已获取</summary>
        public void FinishInit()
        {
            OperatType = 0;
            DAO<TransferChaptersModel>.UpdateBy(c => c.UserId == UserId && c.TBId == TBId && c.tbCnChapterId == tbCnChapterId, c => c.OperatType = 0);
        }
    }

    /// <summary>教材章节的图片，表Images</summary>
    [Table("Images")]
    public class ImagesModel
    {
        public string tbid { get; set; }
        public string tbCnChapterId { get; set; }
        public string Path { get; set; }
    }
}

namespace lanvoto.models.Helper
{
    /// <summary>书架上显示的教材</summary>
    public class TextbookItem : TransferTextbookModel
    {
        public TextbookItem(TransferTextbookModel textbook)
        {
            RefreshModel(textbook);
        }
    }

    /// <summary>报告教材的使用情况(由本地跟踪器记录)</summary>
    public static class BookReporter
    {
        public static void Report(string userId, string tbId, string platform, string kind, int count)
        {
            TrackerManager.Tracker.OnEvent(new EventActivity { ActionId = kind, FromPos = platform, Params = userId + "," + tbId + "," + count });
        }
    }

    /// <summary>发送带值的命名统计事件(由本地跟踪器记录)</summary>
    public static class DynamicCompile
    {
        public static void toCallEventDynamicInf(string eventName, params string[] values)
        {
            TrackerManager.Tracker.OnEvent(new EventActivity { ActionId = eventName, Params = string.Join(",", values) });
        }
    }
}

namespace lanvoto.models.LantevanUserInfo
{
    public enum NstServiceName
    {
        MaxDownloadTextbook
    }

    public enum NstServiceVersion
    {
        V1_0
    }

    /// <summary>
    /// 授予用户的服务(限额)，读自appSettings "NstService.&lt;name&gt;.&lt;version&gt;"
    /// </summary>
    public class NstService
    {
        public static NstService Class { get; } = new NstService();

        public bool Exist(CurrUserInfo user, NstServiceName name, NstServiceVersion version)
        {
            return Get(user, name, version) != null;
        }

        public string Get(CurrUserInfo user, NstServiceName name, NstServiceVersion version)
        {
            return ConfigurationManager.AppSettings["NstService." + name + "." + version];
        }
    }
}
