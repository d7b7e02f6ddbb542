using SELMELIO.Enums;

namespace SELMELIO.Models
{
    /// <summary>UserResourceModel.attrs的键</summary>
    public static class UserResAttrDefine
    {
        public const string resUrl = "resUrl";
    }

    /// <summary>用户资源所在的文件夹</summary>
    public class ResFolderModel
    {
        public string id { get; set; }
    }

    /// <summary>资源的标准标签（年级、出版社、年份、学科、主题）</summary>
    public class StandardTagModel
    {
        public string Grades { get; set; }
        public string PublishTypes { get; set; }
        public string Years { get; set; }
        public string SubjectIds { get; set; }
        public string ThemeIds { get; set; }
    }

    /// <summary>拖入课程的资源（由ResDataObjectProvider生成）</summary>
    public class CourseResModel
    {
        public string ResID { get; set; }
        public ResourceType ResType { get; set; }
        public string SourceType { get; set; }
        public string ResFilePath { get; set; }
        public string Grades { get; set; }
        public string PublishType { get; set; }
        public string Year { get; set; }
        public string SubjectIds { get; set; }
        public string ThemesCategory { get; set; }
        public string UITypeFlag { get; set; }
    }
}
