using System.Collections.Generic;
using lanvoto.core.HttpModel.Response;

namespace lanvoto.core.ViewModel
{
    /// <summary>A chapter's resources sorted by kind for the reader's resource menu.</summary>
    public class myResorce
    {
        /// <summary>Number of resource kinds of the current menu page (6 on the "my resources" page, else 5).</summary>
        public int mySourceNum = 6;

        public string BookType;

        public List<CourseResource> myReadArray = new List<CourseResource>();

        public List<CourseResource> VideoArray = new List<CourseResource>();

        /// <summary>Cover texts.</summary>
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

        /// <summary>Resources of the current chapter (InnerReaderWindow.LoadMyResData).</summary>
        public lanvoto.core.ViewModel.myResorce myResource { get; set; } = new lanvoto.core.ViewModel.myResorce();
    }
}
