/*
 * Models a course loaded from the server or from a package. A Course holds CourseDetail steps,
 * each step holds two lists of ResourceItem, and an optional OpenTextBookInfo describes the linked
 * textbook. Course answers two lookups for callers: which URL opens the textbook, and which
 * resource has a given id, found by searching the nested step lists. ResourceItem adds a rule that
 * works out a file extension from its file name or, failing that, its format code, with a final
 * fallback so it never returns an empty result. ResourceFileInfo is a nested file record that a
 * resource may carry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class Course
    {
        public Course()
        {
            // Details starts empty so GetResourceItem can loop over a new Course at once; Files
            // gets its empty list from its own initialiser.
            Details = new List<CourseDetail>();
        }

        public List<string> Files { get; set; } = new List<string>();

        public string ID { get; set; }
        public string CourseName { get; set; }
        public string resourceId { get; set; }
        public string createTime { get; set; }
        public string createUserId { get; set; }
        public string userId { get; set; }
        public string updateTime { get; set; }
        public string updateUserId { get; set; }
        public string auditName { get; set; }
        public bool authorized { get; set; }
        public int collectNum { get; set; }
        public string courseUuid { get; set; }
        public string shareModel { get; set; }
        public string stageId { get; set; }
        public string subjectId { get; set; }
        public string teachingModel { get; set; }
        public int latestCloudFlag { get; set; }
        public int latestSchoolFlag { get; set; }
        public int referStatus { get; set; }
        public int replaceGuideFlag { get; set; }
        public int usedNum { get; set; }
        public int validFlag { get; set; }

        public string bookName { get; set; }
        public string catalogId { get; set; }
        public string eBookId { get; set; }
        public string part { get; set; }
        public string quoteId { get; set; }
        public string yearId { get; set; }
        /// <summary>
        /// May be null; GetBookUrl reads it with null-conditional access, so a missing textbook
        /// yields a null URL instead of an exception.
        /// </summary>
        public OpenTextBookInfo Textbook { get; set; }
        public List<CourseDetail> Details { get; set; }

        /// <summary>
        /// Prefers Textbook.url and falls back to openUrl only when url is null, empty or
        /// whitespace; with url "" and openUrl "x" it returns "x". When both are blank, openUrl is
        /// returned as it is, which may be null, empty or whitespace.
        /// </summary>
        public string GetBookUrl()
        {
            var url = Textbook?.url;
            if (string.IsNullOrWhiteSpace(url))
            {
                url = Textbook?.openUrl;
            }
            return url;
        }

        /// <summary>
        /// Scans the steps in list order and, within each step, checks coursewareResourceList
        /// before relateResourceList, stopping at the first match. If the same ID appears in both
        /// lists or in two steps, the courseware entry of the earliest step wins. Ids are compared
        /// exactly and case-sensitively, and the result is null when Details is null or nothing
        /// matches.
        /// </summary>
        public ResourceItem GetResourceItem(string Id)
        {
            ResourceItem result = null;
            if (Details != null)
            {
                foreach (var item in Details)
                {
                    // Requires both of the step's lists to be non-null; the CourseDetail
                    // constructor creates them empty, and the setters allow them to be replaced.
                    var find = item.coursewareResourceList.FirstOrDefault(p => p.ID == Id);
                    if (find != null)
                    {
                        result = find;
                        break;
                    }

                    find = item.relateResourceList.FirstOrDefault(p => p.ID == Id);
                    if (find != null)
                    {
                        result = find;
                        break;
                    }
                }
            }
            return result;
        }
    }

    [Serializable]
    public class CourseDetail
    {
        /// <summary>
        /// Both resource lists start empty, so a new step can be searched by Course.GetResourceItem
        /// without null checks.
        /// </summary>
        public CourseDetail()
        {
            relateResourceList = new List<ResourceItem>();
            coursewareResourceList = new List<ResourceItem>();
        }
        public string ID { get; set; }
        public string CourseID { get; set; }
        public string stepMemo { get; set; }
        public string stepName { get; set; }
        public int displayOrder { get; set; }
        public string createTime { get; set; }
        public string createUserId { get; set; }
        public string updateTime { get; set; }
        public string updateUserId { get; set; }
        public int validFlag { get; set; }
        /// <summary>
        /// 主资源
        /// </summary>
        public List<ResourceItem> relateResourceList { get; set; }
        /// <summary>
        /// 教学资源
        /// </summary>
        public List<ResourceItem> coursewareResourceList { get; set; }
    }


    /// <summary>
    /// One resource within a step. It carries the server's metadata, the download state, and for
    /// package resources a remote URL, a download flag and a size, while LocalFile records where
    /// its content currently lives.
    /// </summary>
    [Serializable]
    public class ResourceItem
    {
        public string ID { get; set; }
        public string CourseID { get; set; }
        public bool Authorized { get; set; }
        public string commonFileId { get; set; }
        public string fileId { get; set; }
        public string fileName { get; set; }
        public int displayOrder { get; set; }
        public bool fromSale { get; set; }
        public bool guide { get; set; }
        public bool noPermissionCheck { get; set; }
        public int openType { get; set; }
        public string resourceFrom { get; set; }
        public string stepId { get; set; }
        public string resourceId { get; set; }
        public string resourceName { get; set; }
        public string resourceType { get; set; }
        public string resourceTypeName { get; set; }
        public string createTime { get; set; }
        public string createUserId { get; set; }
        public string updateTime { get; set; }
        public string updateUserId { get; set; }
        public string userId { get; set; }
        public string resourceFormat { get; set; }
        public string resourceFormatName { get; set; }
        public string mediaType { get; set; }
        public string coverFileId { get; set; }
        public string contentType { get; set; }
        public int downloadStatus { get; set; }
        public string unitId { get; set; }
        public string unitName { get; set; }
        public string shareModel { get; set; }
        /// <summary>
        /// May be null. This nested record repeats some of the item's own fields, such as fileId,
        /// fileName and resourceFormat, and nothing in this class keeps the two copies in step.
        /// </summary>
        public ResourceFileInfo fileInfo { get; set; }
        /// <summary>
        /// 从资源包里面解析的远程路径
        /// </summary>
        public string remoteUrl { get; set; }
        /// <summary>
        /// 来自资源包，是否可以下载
        /// </summary>
        public bool canDownload { get; set; }
        /// <summary>
        /// 只有资源包能下载大小
        /// </summary>
        public long fileSize { get; set; }
        /// <summary>
        /// 富文本内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 活动
        /// </summary>
        public ActiveInfo ActiveItem { get; set; }

        /// <summary>
        /// 如果是在线资源，在完成彻底下载之前，它还是远程资源，下载完成之后就是本地了
        /// 如果是离线包，就是本地资源
        /// </summary>
        public string LocalFile { get; set; }

        /// <summary>
        /// 取得扩展名
        /// </summary>
        /// <returns></returns>
        public string GetExtName()
        {
            var extName = string.Empty;
            // The extension taken from fileName comes first and includes its dot, so "lesson.pptx"
            // gives ".pptx"; a name with no dot gives an empty string and the next rule is tried.
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                extName = System.IO.Path.GetExtension(fileName);
            }
            if (string.IsNullOrWhiteSpace(extName))
            {
                // Used only when the name gave nothing: "1" maps to .mp4 and "2" to .mp3, while
                // "3" to "7", any other code, and null leave the extension empty.
                switch (resourceFormat)
                {
                    case "3":
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                        break;
                    case "1":
                        extName = ".mp4";
                        break;
                    case "2":
                        extName = ".mp3";
                        break;
                }
            }
            // The final fallback means the method never returns an empty string: with fileName
            // null and resourceFormat "4", the result is ".tmp".
            if (string.IsNullOrWhiteSpace(extName))
            {
                extName = ".tmp";
            }
            return extName;
        }
    }

    /// <summary>
    /// Settings for opening a linked textbook; of these, Course.GetBookUrl reads only url and
    /// openUrl.
    /// </summary>
    [Serializable]
    public class OpenTextBookInfo
    {
        public string clientId { get; set; }
        public string protocol { get; set; }
        public string method { get; set; }
        public string url { get; set; }
        public string downFileUrl { get; set; }
        public string localListenerPort { get; set; }
        public string openUrl { get; set; }
        public string closeApplicationUrl { get; set; }
    }

    [Serializable]
    public class ResourceFileInfo
    {
        public string openUrl { get; set; }
        public string resourceFormat { get; set; }
        public string fileId { get; set; }
        public string fileName { get; set; }
        public bool authorized { get; set; }
        public bool fromSale { get; set; }
        public int duration { get; set; }
        public string unitId { get; set; }
    }
}
