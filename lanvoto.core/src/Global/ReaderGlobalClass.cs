using SELMELIO.SelvaRa.Model;
using System.Collections.Generic;

namespace lanvoto.core.Global
{
    /// <summary>
    /// 服务器连接状态
    /// </summary>
    public enum APIServerState
    {
        None,
        InternetError,
        UserNotLogin
    }

    /// <summary>
    /// 当前用户：登录状态、开通的功能和可用的操作
    /// </summary>
    public class ReaderUserInfo
    {
        public string UserId { get; set; }
        public string SchoolId { get; set; }
        public bool IsLogined { get; set; }
        public List<string> Permissions { get; set; } = new List<string>();
        public List<string> Operates { get; set; } = new List<string>();
    }

    /// <summary>
    /// 用户教材的学段
    /// </summary>
    public class TextBookTypeModel
    {
        public string bookId { get; set; }
        public int zyType { get; set; }
    }

    /// <summary>
    /// 阅读器的全局状态
    /// </summary>
    public static class ReaderGlobalClass
    {
        public static APIServerState ApiServerState { get; set; }
        public static ReaderUserInfo CurrentUserInfo { get; set; } = new ReaderUserInfo();
        public static List<TextBookTypeModel> CurrentUserTextBookModels { get; set; }
        /// <summary>
        /// 用户状态，"limit" 为受限
        /// </summary>
        public static string UserStatus { get; set; }
    }

    public static class ReaderConfigure
    {
        /// <summary>
        /// 不属于教材的资源所用的 tmk
        /// </summary>
        public const string UserResDownTmk = "userres";
    }

    public static class SysConstant
    {
        public static class SearchCommand
        {
            public const string DefaultSearch = "default";
            public const string AndroidTextBookSearch = "catalog";
        }
    }

    public static class ConstProperty
    {
        /// <summary>
        /// 学段
        /// </summary>
        public static readonly List<ZyTypeModel> Const_ZyLx = new List<ZyTypeModel>
        {
            new ZyTypeModel { Id = "1", ShowText = "小学" },
            new ZyTypeModel { Id = "2", ShowText = "初中" },
            new ZyTypeModel { Id = "3", ShowText = "高中" }
        };
    }

    public static class DailyClassroomGlobalClass
    {
        public static class EventNames
        {
            public const string ReloadCurrentContent = "ReloadCurrentContent";
        }
    }

    /// <summary>
    /// 用户资源（日志来源）
    /// </summary>
    public static class UserResource
    {
    }

    public enum SynchOperateType
    {
        Download,
        Upload,
        Delete
    }

    public enum ChapterImageIconType
    {
        Icon_Book
    }
}
