using System.Collections.Generic;
using lanvoto.core.View.UserControls;
using SELMELIO.Models;

namespace lanvoto.core.Config
{
    /// <summary>
    /// 打开的阅读器各窗口共享的状态：书、单元与章节id、用户，以及资源菜单的章节资源。
    /// 调用方在打开阅读器窗口前设置各id
    /// </summary>
    public class SDKRuntime
    {
        public static SDKRuntime Instance { get; } = new SDKRuntime();

        public string BookingID { get; set; }

        public string BookName { get; set; }

        public string UnitID { get; set; }

        public string ChapterID { get; set; }

        /// <summary>书中显示的章节(页)的Id</summary>
        public string LocalChapterID { get; set; }

        /// <summary>课程页的SubjectInfo.visible文本(未设置时为"")</summary>
        public string NeedVisible { get; set; }

        public SubjectInfoModel SubjectInfo { get; set; } = new SubjectInfoModel();

        public SDKUserInfo UserInfo { get; set; } = new SDKUserInfo();

        /// <summary>打开的阅读器窗口的资源菜单(其提示标记)</summary>
        public MyResourcesControl myResMenu { get; set; }

        /// <summary>章节资源，键为资源菜单行的Tag</summary>
        public Dictionary<string, object> myResourceDic { get; } = new Dictionary<string, object>();
    }

    public class SubjectInfoModel
    {
        /// <summary>学科课程页的可见标志，学科没有课程页时为null</summary>
        public int? visible { get; set; }
    }

    public class SDKUserInfo
    {
        public string user_id { get; set; }

        /// <summary>当前章节的课时列表(ReLoadCurData只保留一个)</summary>
        public List<List<ChapterInfoModel>> LessonMessageList { get; } = new List<List<ChapterInfoModel>>();
    }

    public static class BaseAppInfo
    {
        public static class GlobalVars
        {
            /// <summary>本阅读器打开的教材的书类型，随资源请求发送</summary>
            public static int LantevanTextBookFlag { get; set; }
        }
    }
}
