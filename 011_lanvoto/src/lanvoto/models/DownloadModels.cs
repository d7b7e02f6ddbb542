using System.Configuration;
using SELMELIO.Common;
using SELMELIO.DataAnalytics.Activity;
using SELMELIO.DataAnalytics.Bootstrap;
using SELMELIO.Models;
using lanvoto.utility.QueryCondition;
using SQLite;

namespace lanvoto.models.BooksStructure.LantevanBookChapters
{
    /// <summary>A chapter of a textbook download whose resources are still to fetch (OperatType not 0). Table TransferChaptersRecord.</summary>
    [Table("TransferChaptersRecord")]
    public class TransferChaptersModel
    {
        public string UserId { get; set; }
        public string TBId { get; set; }
        public string tbCnChapterId { get; set; }
        public int OperatType { get; set; }

        /// <summary>Marks the chapter's resources as fetched.</summary>
        public void FinishInit()
        {
            OperatType = 0;
            DAO<TransferChaptersModel>.UpdateBy(c => c.UserId == UserId && c.TBId == TBId && c.tbCnChapterId == tbCnChapterId, c => c.OperatType = 0);
        }
    }

    /// <summary>A picture of a chapter of a textbook. Table Images.</summary>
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
    /// <summary>A textbook as the shelf shows it.</summary>
    public class TextbookItem : TransferTextbookModel
    {
        public TextbookItem(TransferTextbookModel textbook)
        {
            RefreshModel(textbook);
        }
    }

    /// <summary>Reports how textbooks are used (kept by the local tracker).</summary>
    public static class BookReporter
    {
        public static void Report(string userId, string tbId, string platform, string kind, int count)
        {
            TrackerManager.Tracker.OnEvent(new EventActivity { ActionId = kind, FromPos = platform, Params = userId + "," + tbId + "," + count });
        }
    }

    /// <summary>Sends a named statistics event with its values (kept by the local tracker).</summary>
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
    /// Services (limits) granted to the user, read from appSettings "NstService.&lt;name&gt;.&lt;version&gt;".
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
