using System.Collections.Generic;
using SELMELIO.Models;

namespace lanvoto.core.HttpModel.Response
{
    /// <summary>Query of a chapter's resources (V3 service).</summary>
    public class ChapterInfoV3Param
    {
        public string chapter_id { get; set; }

        /// <summary>1: also the class resources.</summary>
        public int get_classs { get; set; }

        /// <summary>1: also the phase resources.</summary>
        public int get_phase { get; set; }
    }

    /// <summary>A resource of a chapter (voice, video, cover text, link or handbook item).</summary>
    public class CourseResource
    {
        public string id { get; set; }

        public string name { get; set; }

        /// <summary>Address of the resource page.</summary>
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

    /// <summary>Chapter tree of a book; data.book is its root node.</summary>
    public class ChapterInfoWithTree
    {
        public ChapterInfoTreeData data { get; set; } = new ChapterInfoTreeData();
    }

    public class ChapterInfoTreeData
    {
        public ChapterInfoModel book { get; set; }
    }

    /// <summary>A lesson of the chapter's left menu.</summary>
    public class MyChapterMsg : ChapterInfoModel
    {
    }

    public class ReturnChapters
    {
        public List<MyChapterMsg> ChapterMessageArray { get; set; } = new List<MyChapterMsg>();
    }
}
