using System.Collections.Generic;
using lanvoto.core.HttpModel.Response;

namespace lanvoto.core.ViewModel
{
    /// <summary>章节资源按类别整理，供阅读器的资源菜单使用</summary>
    public class myResorce
    {
        /// <summary>当前菜单页的资源类别数("我的资源"页为6，否则为5)</summary>
        public int mySourceNum = 6;

        public string BookType;

        public List<CourseResource> myReadArray = new List<CourseResource>();

        public List<CourseResource> VideoArray = new List<CourseResource>();

        /// <summary>封面文字</summary>
        public List<CourseResource> AudioArray = new List<CourseResource>();

        public List<CourseResource> LinkArray = new List<CourseResource>();

        public List<CourseResource> HandBookArray = new List<CourseResource>();
    }
}

namespace DataServer
{
    public class DataServer
    {
        public static DataServer Lit { get; } = new DataServer();

        /// <summary>当前章节的资源(InnerReaderWindow.LoadMyResData)</summary>
        public lanvoto.core.ViewModel.myResorce myResource { get; set; } = new lanvoto.core.ViewModel.myResorce();
    }
}
