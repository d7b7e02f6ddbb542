using System.Collections.Generic;
using lanvoto.core.View.UserControls;
using SELMELIO.Models;

namespace lanvoto.core.Config
{
    /// <summary>
    /// State of the open reader shared by its windows: book, unit and chapter ids, the user, and the chapter
    /// resources of the resource menu. The caller sets the ids before it opens a reader window.
    /// </summary>
    public class SDKRuntime
    {
        public static SDKRuntime Instance { get; } = new SDKRuntime();

        public string BookingID { get; set; }

        public string BookName { get; set; }

        public string UnitID { get; set; }

        public string ChapterID { get; set; }

        /// <summary>Id of the chapter (page) shown in the book.</summary>
        public string LocalChapterID { get; set; }

        /// <summary>SubjectInfo.visible as text for the course pages ("" when unset).</summary>
        public string NeedVisible { get; set; }

        public SubjectInfoModel SubjectInfo { get; set; } = new SubjectInfoModel();

        public SDKUserInfo UserInfo { get; set; } = new SDKUserInfo();

        /// <summary>Resource menu of the open reader window (its notice markers).</summary>
        public MyResourcesControl myResMenu { get; set; }

        /// <summary>Chapter resources by the key held in the resource menu rows' Tag.</summary>
        public Dictionary<string, object> myResourceDic { get; } = new Dictionary<string, object>();
    }

    public class SubjectInfoModel
    {
        /// <summary>Visibility flag of the subject's course pages; null when the subject has none.</summary>
        public int? visible { get; set; }
    }

    public class SDKUserInfo
    {
        public string user_id { get; set; }

        /// <summary>Lesson lists of the current chapter (ReLoadCurData keeps exactly one).</summary>
        public List<List<ChapterInfoModel>> LessonMessageList { get; } = new List<List<ChapterInfoModel>>();
    }

    public static class BaseAppInfo
    {
        public static class GlobalVars
        {
            /// <summary>Book type of the textbooks this reader opens, sent with resource requests.</summary>
            public static int LantevanTextBookFlag { get; set; }
        }
    }
}
