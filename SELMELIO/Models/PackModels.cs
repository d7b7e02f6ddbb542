using System.Collections.Generic;
using SQLite;

namespace SELMELIO.Models
{
    // 教材包的记录（导出/导入的教材包中的JSON文件）

    /// <summary>教材包的状态文件：教材、单元及（新版教材包中的）资源</summary>
    public class BookStateModel
    {
        public string BookID { get; set; }
        public TextbookModel BookInfo { get; set; }
        public List<UnitStateModel> Units { get; set; }
        public List<ResourceStateModel> Resource { get; set; }
    }

    /// <summary>教材包的单元（章节）及其资源</summary>
    public class UnitStateModel
    {
        public string BookId { get; set; }
        public string UnitId { get; set; }
        public ResourceStateModel[] Data { get; set; }
    }

    /// <summary>教材包单元中的资源</summary>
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

    /// <summary>导入后保存在本地的资源（ResourceInfo表）</summary>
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

    /// <summary>教材包的一条目录</summary>
    public class ChapterModel
    {
        public string ChapterId { get; set; }
        public string TextbookId { get; set; }
        public string ParentId { get; set; }
        public string ChapterName { get; set; }
        public string StartIndex { get; set; }
        public string EndIndex { get; set; }
    }

    /// <summary>教材包中一个章节的下载状态</summary>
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

    /// <summary>教材包的重难点（答案）</summary>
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

    /// <summary>保存在本地的点读答案资源</summary>
    public class LantevanPointReadResourcesInfoModel
    {
        public string AnswerId { get; set; }
        public string BookID { get; set; }
        public string UnitId { get; set; }
        public string MID { get; set; }
        public SELMELIO.Data.LantevanPointReadAnswersInfoModelList PointReadData { get; set; }
    }
}
