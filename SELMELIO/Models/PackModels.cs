using System.Collections.Generic;
using SQLite;

namespace SELMELIO.Models
{
    // Records of a textbook package (the JSON files inside an exported/imported book package).

    /// <summary>The state file of a package: the book, its units and (in newer packages) its resources.</summary>
    public class BookStateModel
    {
        public string BookID { get; set; }
        public TextbookModel BookInfo { get; set; }
        public List<UnitStateModel> Units { get; set; }
        public List<ResourceStateModel> Resource { get; set; }
    }

    /// <summary>A unit (chapter) of the package with its resources.</summary>
    public class UnitStateModel
    {
        public string BookId { get; set; }
        public string UnitId { get; set; }
        public ResourceStateModel[] Data { get; set; }
    }

    /// <summary>A resource of a package unit.</summary>
    public class ResourceStateModel
    {
        public string ResId { get; set; }
        public string UnitId { get; set; }
        public int PageNum { get; set; }
        public string MyName { get; set; }
        public string Author { get; set; }
        public string PicUrl { get; set; }
        public string PicMd5 { get; set; }
        public string JsonUrl { get; set; }
        public string JsonMd5 { get; set; }
        public bool IsPeriodic { get; set; }
        public string TypeFloor { get; set; }
        public string TypeThead { get; set; }
    }

    /// <summary>A resource as it is stored locally after import (table ResourceInfo).</summary>
    [Table("ResourceInfo")]
    public class ResourceInfoModel
    {
        public string ResId { get; set; }
        public string TextbookId { get; set; }
        public string ChapterId { get; set; }
        public string UnitId { get; set; }
        public int PageNum { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public string PicUrl { get; set; }
        public string PicMd5 { get; set; }
        public string JsonUrl { get; set; }
        public string JsonMd5 { get; set; }
        public string JsonLocalUrl { get; set; }
        public bool IsPeriodic { get; set; }
        public string MarkBookId { get; set; }
        public string MarkUnitId { get; set; }
        public string TypeFloor { get; set; }
        public string TypeThead { get; set; }
    }

    /// <summary>A catalogue entry of a package.</summary>
    public class ChapterModel
    {
        public string ChapterId { get; set; }
        public string TextbookId { get; set; }
        public string ParentId { get; set; }
        public string ChapterName { get; set; }
        public string StartIndex { get; set; }
        public string EndIndex { get; set; }
    }

    /// <summary>Download state of one chapter in a package.</summary>
    public class TransferChaptersFilesInfoModel
    {
        public string ChapterId { get; set; }
        public string TextbookId { get; set; }
        public string UserId { get; set; }
        public int State { get; set; }
        public string LocalPath { get; set; }
    }

    public class TransferChaptersFilesInfoModelList
    {
        public TransferChaptersFilesInfoModel[] Data { get; set; }
    }

    /// <summary>A key/difficult point (answer) of a package.</summary>
    public class BookAnswerModel
    {
        public string AnswerId { get; set; }
        public string MID { get; set; }
        public string BookId { get; set; }
    }

    public class BookAnswerModelList
    {
        public BookAnswerModel[] Data { get; set; }
    }

    /// <summary>A point-read answer resource as stored locally.</summary>
    public class LantevanPointReadResourcesInfoModel
    {
        public string AnswerId { get; set; }
        public string BookID { get; set; }
        public string UnitId { get; set; }
        public string MID { get; set; }
        public SELMELIO.Data.LantevanPointReadAnswersInfoModelList PointReadData { get; set; }
    }
}
