using System.Collections.Generic;
using SELMELIO.Models;

namespace lanvoto.core.HttpModel.Response
{
    /// <summary>章节资源的查询(V3服务)</summary>
    public class ChapterInfoV3Param
    {
        public string chapter_id { get; set; }

        /// <summary>1：同时取班级资源</summary>
        public int get_classs { get; set; }

        /// <summary>1：同时取学段资源</summary>
        public int get_phase { get; set; }
    }

    /// <summary>章节的一个资源(语音、视频、封面文字、链接或手册项)</summary>
    public class CourseResource
    {
        public string id { get; set; }

        public string name { get; set; }

        /// <summary>资源页面的地址</summary>
        public string url { get; set; }
    }

    public class ChapterInfoResourceV3
    {
        public ChapterInfoResourceV3Data data { get; set; } = new ChapterInfoResourceV3Data();
    }

    public class ChapterInfoResourceV3Data
    {
        public int bookType { get; set; }

        public List<CourseResource> voice { get; set; } = new List<CourseResource>();

        public List<CourseResource> video { get; set; } = new List<CourseResource>();

        public List<CourseResource> covertext { get; set; } = new List<CourseResource>();

        public List<CourseResource> link { get; set; } = new List<CourseResource>();

        public List<CourseResource> gene { get; set; } = new List<CourseResource>();
    }

    /// <summary>书的章节树，data.book为根节点</summary>
    public class ChapterInfoWithTree
    {
        public ChapterInfoTreeData data { get; set; } = new ChapterInfoTreeData();
    }

    public class ChapterInfoTreeData
    {
        public ChapterInfoModel book { get; set; }
    }

    /// <summary>章节左侧菜单的一个课时</summary>
    public class MyChapterMsg : ChapterInfoModel
    {
    }

    public class ReturnChapters
    {
        public List<MyChapterMsg> ChapterMessageArray { get; set; } = new List<MyChapterMsg>();
    }
}
