using SELMELIO.Enums;

namespace SELMELIO.Models
{
    /// <summary>Keys of UserResourceModel.attrs.</summary>
    public static class UserResAttrDefine
    {
        public const string resUrl = "resUrl";
    }

    /// <summary>The folder a user resource sits in.</summary>
    public class ResFolderModel
    {
        public string id { get; set; }
    }

    /// <summary>Standard tags of a resource (grade, publisher, year, subject, theme).</summary>
    public class StandardTagModel
    {
        public string Grades { get; set; }
        public string PublishTypes { get; set; }
        public string Years { get; set; }
        public string SubjectIds { get; set; }
        public string ThemeIds { get; set; }
    }

    /// <summary>A resource dropped into a course (ResDataObjectProvider builds it).</summary>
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
