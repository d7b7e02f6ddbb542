/*
 * Data shapes for a textbook. BookCatalog is a tree of catalog nodes, each holding its sub-nodes
 * in a list and marked as a leaf or not, and BookInfo describes one book record with its edition,
 * subject, volume and owner fields plus a download check.
 */
using System;
using System.Collections.Generic;

namespace WELDEDEX.TeacherSpace.Core.Model
{
    [Serializable]
    public class BookCatalog
    {
        public int displayOrder { get; set; }
        public string id { get; set; }
        public bool leaf { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Not initialised here, so a node built in code, or deserialized without children, holds
        /// null rather than an empty list; code walking the tree should check for null as well as
        /// the leaf flag.
        /// </summary>
        public List<BookCatalog> children { get; set; }

    }


    [Serializable]
    public class BookInfo
    {
        public string id { get; set; }
        public string bookId { get; set; }
        public string createTime { get; set; }
        public string createUserId { get; set; }
        public int digitFlag { get; set; }
        public string editionId { get; set; }
        public string editionName { get; set; }
        public string stageId { get; set; }
        public string subjectId { get; set; }
        public string subjectName { get; set; }
        public string unitId { get; set; }
        public string userId { get; set; }
        public string volumeName { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public string updateTime { get; set; }

        /// <summary>
        /// 更新人id
        /// </summary>
        public string updateUserId { get; set; }
        /// <summary>
        /// True only when unitId equals the fixed code character for character (an ordinal,
        /// case-sensitive comparison); a null, empty or differently cased unitId gives false.
        /// </summary>
        public bool CanDownload()
        {
            return unitId == "91110000400004182W";
        }
    }
}
