/*
 * Request bodies for uploading resources and replacing course resources. Property names are
 * written in lower camel case so the JSON keys match them exactly. UploadResourceReplaceDto
 * extends the upload body, and the other classes stand alone.
 */
namespace WELDEDEX.TeacherSpace.Application.RequestData
{
    public class UploadResourceDto
    {
        public UploadResourceDto()
        {
        }
        /// <summary>
        /// citeSource, below, starts at 11 unless a caller sets another code, so an upload is
        /// marked as a user upload by default.
        /// </summary>
        public string fileId { get; set; }
        /// <summary>
        /// 来源类型  用户上传:11：默认值  资源库：00   书库：05:三分屏默认  网络素材：10
        /// </summary>
        public int citeSource { get; set; } = 11;
        public string bookId { get; set; }
        public string courseId { get; set; }
        public string stageId { get; set; }
        public string subjectId { get; set; }
        public string catalogId { get; set; }
        public string stepId { get; set; }

        /// <summary>
        /// 资源名
        /// </summary>
        public string resourceName { get; set; }
    }

    /// <summary>
    /// Sends every upload field plus resourceType, oldResourceId and displayOrder. displayOrder is
    /// a string here but an int in ReplaceCourseResourceDto, so values need converting between the
    /// two.
    /// </summary>
    public class UploadResourceReplaceDto : UploadResourceDto
    {
        public string resourceType { get; set; }
        /// <summary>
        /// 新文件ID，对应接口的newFileId
        /// </summary>
        public string oldResourceId { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public string displayOrder { get; set; }
    }



    /// <summary>
    /// All fields are strings with no defaults, so any field not set stays null.
    /// </summary>
    public class ReplaceResourceDto
    {
        public string courseId { get; set; }
        public string oldResourceType { get; set; }
        public string replaceType { get; set; }
        public string resourceId { get; set; }
        public string resourceType { get; set; }
        public string stepId { get; set; }
    }

    /// <summary>
    /// Identifies the course, resource and user involved in a replacement.
    /// </summary>
    public class ReplaceResourceMsgDto
    {
        public string courseId { get; set; }
        public string resourceId { get; set; }
        public string userId { get; set; }
    }

    /// <summary>
    /// Like UploadResourceDto, it defaults citeSource to 11. displayOrder is an int and is 0 when
    /// not set.
    /// </summary>
    public class ReplaceCourseResourceDto
    {

        public ReplaceCourseResourceDto()
        {
        }

        /// <summary>
        /// 来源ID
        /// </summary>
        public string fileId { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public int citeSource { get; set; } = 11;

        /// <summary>
        /// 替换资源ID
        /// </summary>
        public string relateResourceId { get; set; }

        /// <summary>
        /// 替换资源类型
        /// </summary>
        public string resourceType { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        public string resourceName { get; set; }

        /// <summary>
        /// 学段ID
        /// </summary>
        public string stageId { get; set; }

        /// <summary>
        /// 学科ID
        /// </summary>
        public string subjectId { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int displayOrder { get; set; }
    }
}
