/*
 * Holds one page of a homework listing: the paging counters, and in data, a list of items that
 * each carry an id and a name.
 */
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class Homework
    {

        public int total { get; set; }
        public int startRow { get; set; }
        public int endRow { get; set; }
        public int pageNum { get; set; }
        public int pages { get; set; }
        public int pageSize { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until it is set or deserialized, and callers
        /// should check for null before enumerating it.
        /// </summary>
        public List<HomeworkItem> data { get; set; }

    }

    public class HomeworkItem
    {
        /// <summary>
        /// courseId
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 课程名称
        /// </summary>
        public string homeworkName { get; set; }
    }
}
