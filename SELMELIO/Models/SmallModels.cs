using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>The signed-in user.</summary>
    public class UserModel : BaseModel
    {
    }

    /// <summary>A storage server (device) and its object-storage accounts.</summary>
    public class DeviceModel
    {
        public string DeviceIdentifier { get; set; }
        /// <summary>0: Aliyun OSS, 1: Tianyi cloud.</summary>
        public int DevStorageType { get; set; }
        public string AliOssAccessKeyId { get; set; }
        public string AliOssSecretAccessKey { get; set; }
        public string AliOssBucket { get; set; }
        public string Ty1GOOssAccessKeyId { get; set; }
        public string Ty1GOOssSecretAccessKey { get; set; }
        public string Ty1GOOssBucket { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>Aliyun OSS account of a device.</summary>
    public class AliyunOssModel
    {
        public string AccessKeyID { get; set; }
        public string AccessKeySecret { get; set; }
        public string BucketName { get; set; }
    }

    /// <summary>An application of the app centre and its version text.</summary>
    public class AppCenterModel
    {
        public string AppName { get; set; }
        public string VersionInfo { get; set; }
    }

    /// <summary>A downloaded book as listed by the server.</summary>
    public class DownloadedBookModel
    {
    }

    /// <summary>Id and name of a chapter.</summary>
    public class ChapterInfoModel
    {
        public string ChapterID { get; set; }
        public string ChapterName { get; set; }

        /// <summary>The name as the course server writes it.</summary>
        public string chapter_name { get { return ChapterName; } set { ChapterName = value; } }
    }

    /// <summary>Server answer with the chapter tree of a textbook ("110" is success).</summary>
    public class ChaptersResultModel
    {
        public string Result { get; set; }
        public ChaptersModelList Chapterlist { get; set; }
    }

    /// <summary>Server answer with the user resources ("110" is success).</summary>
    public class UserResourceJsonModel
    {
        public string Result { get; set; }
        public List<UserResourceModel> UserResourcesList { get; set; }
        public string resId { get; set; }
        public string resPath { get; set; }
        public string folderAndResId { get; set; }
        public SELMELIO.Enums.ResourceType resType { get; set; }
        public SELMELIO.Enums.UserResourceSourceType sourceType { get; set; }
    }

    /// <summary>A resource in the user's cloud drive.</summary>
    public class RJCloudResourceModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string folderId { get; set; }
        public bool forceDownload { get; set; }
        public int resType { get; set; }
    }

    /// <summary>A picture of a book's detail page.</summary>
    public class ImageShowModel
    {
        public int? Index { get; set; }
        public string ThumbUrl { get; set; }
        public string BigUrl { get; set; }
        public string PCBigUrl { get; set; }
    }

    /// <summary>Whether a newer version of a textbook (or magazine) exists.</summary>
    public class TBIsUpdateModel
    {
        public string Tbid { get; set; }
        public string BookId { get; set; }
        public string GUID { get; set; }
        public bool IsUpdate { get; set; }
        public bool NeedUpdate { get; set; }
        public string NewVersion { get; set; }
        public long LastCheckUpdateTime { get; set; }
    }

    /// <summary>Server answer to an update check ("110" is success).</summary>
    public class TBIsUpdateResultModel
    {
        public string Result { get; set; }
        public List<TBIsUpdateModel> LstTbUpdate { get; set; }
    }

    /// <summary>Versions of a downloaded textbook sent to the update check.</summary>
    public class TBVersionParameterModel
    {
        public string Tbid { get; set; }
        public string ChapterIds { get; set; }
        public int TBVersion { get; set; }
        public int ResVersion { get; set; }
    }

    /// <summary>Generic server answer carrying data of type T.</summary>
    public class ResultModel<T>
    {
        public T Data { get; set; }
    }

    /// <summary>Counters of a transfer session (bytes, time, files).</summary>
    public class TransportInfo
    {
        public long TransferBytesSize { get; set; }
        public long TransferDownTimeMilSec { get; set; }
        public int TransferFileCount { get; set; }
        public int TransferFinishCount { get; set; }
        /// <summary>Status line of the last response.</summary>
        public string LastResponse { get; private set; }

        public void LogResponse(WebResponse response)
        {
            var http = response as HttpWebResponse;
            LastResponse = http == null ? response?.ResponseUri?.ToString() : (int)http.StatusCode + " " + http.StatusDescription + " " + http.ResponseUri;
        }
    }

    /// <summary>
    /// A constant of the local code tables: CSID names the table (e.g. "1016", or "CR001" for the cascade
    /// table), Code/Name/ParentCode an entry; Prop holds the cascade data as JSON. Stored in table Constants.
    /// </summary>
    [Table("Constants")]
    public class ConstantsModel
    {
        public string CSID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string ParentCode { get; set; }
        public string Prop { get; set; }

        /// <summary>Prop as nested Hashtables (objects) and values; null when Prop is empty.</summary>
        public Hashtable GetProp()
        {
            if (string.IsNullOrWhiteSpace(Prop))
            {
                return null;
            }
            return ToHashtable(JObject.Parse(Prop));
        }

        private static Hashtable ToHashtable(JObject obj)
        {
            var table = new Hashtable();
            foreach (var pair in obj)
            {
                var child = pair.Value as JObject;
                table[pair.Key] = child != null ? (object)ToHashtable(child) : (pair.Value as JValue)?.Value ?? pair.Value.ToString();
            }
            return table;
        }
    }

    public class ConstantsModelList
    {
        public string version { get; set; }
        public List<ConstantsModel> Datas { get; set; } = new List<ConstantsModel>();
    }

    public class ConstantsModelResult
    {
        public bool IsResult { get; set; }
        public string ResCode { get; set; }
        public string ResMessage { get; set; }
    }

    /// <summary>A textbook the user activated (table TextBookInfo).</summary>
    [Table("TextBookInfo")]
    public class TextBookInfoModel : BaseModel
    {
        private bool mSelected;

        public string Id { get; set; }
        public long BookId { get; set; }
        public string Name { get; set; }
        public string BookName { get; set; }
        public long TeacherUid { get; set; }
        public string ActivationCode { get; set; }
        public string AttachPath { get; set; }
        public DateTime CreateTime { get; set; }

        [Ignore]
        public bool Selected
        {
            get { return mSelected; }
            set { mSelected = value; RaisePropertyChanged(nameof(Selected)); }
        }
    }

    /// <summary>Where the user left a textbook and how it was shown (table OpenBookHistory).</summary>
    [Table("OpenBookHistory")]
    public class OpenBookHistoryModel
    {
        public string TbID { get; set; }
        public string UsreID { get; set; }
        public int PageNum { get; set; }
        public string FileName { get; set; }
        /// <summary>"1" single page, "2" double page.</summary>
        public string SheetLayout { get; set; }
        public bool ResSwitch { get; set; }
        public string LastTime { get; set; }
    }

    /// <summary>Download record of a textbook in the "Dtp" shelf (table DownloadRecord).</summary>
    [Table("DownloadRecord")]
    public class DownloadRecordTextbookModel
    {
        public string Id { get; set; }
        public string STATE { get; set; }
        public string DownloadTime { get; set; }
        public string ClassCategory { get; set; }
        public int DownloadType { get; set; }
    }

    /// <summary>A point-read answer resource stored locally (table TopicResource).</summary>
    [Table("TopicResource")]
    public class TopicResourceModel
    {
        public string AnswerId { get; set; }
        public string BookID { get; set; }
        public string UnitId { get; set; }
        public string MID { get; set; }
        /// <summary>JSON of the answer data.</summary>
        public string Data { get; set; }
    }

    /// <summary>How often a user clicked an item (table OperateRecords).</summary>
    [Table("OperateRecords")]
    public class OperateRecordModel
    {
        [Column("id")]
        public string Id { get; set; }

        [Column("user_id")]
        public string UserId { get; set; }

        [Column("type")]
        public string Type { get; set; }

        [Column("click_num")]
        public int ClickNum { get; set; }
    }
}
