using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace SELMELIO.Models
{
    /// <summary>当前登录用户</summary>
    public class UserModel : BaseModel
    {
    }

    /// <summary>存储服务器（设备）及其对象存储账号</summary>
    public class DeviceModel
    {
        public string DeviceIdentifier { get; set; }
        /// <summary>0：阿里云OSS，1：天翼云</summary>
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

    /// <summary>设备的阿里云OSS账号</summary>
    public class AliyunOssModel
    {
        public string AccessKeyID { get; set; }
        public string AccessKeySecret { get; set; }
        public string BucketName { get; set; }
    }

    /// <summary>应用中心的应用及其版本说明</summary>
    public class AppCenterModel
    {
        public string AppName { get; set; }
        public string VersionInfo { get; set; }
    }

    /// <summary>服务器列出的已下载教材</summary>
    public class DownloadedBookModel
    {
    }

    /// <summary>章节的id和名称</summary>
    public class ChapterInfoModel
    {
        public string ChapterID { get; set; }
        public string ChapterName { get; set; }

        /// <summary>课程服务器写法的名称</summary>
        public string chapter_name { get { return ChapterName; } set { ChapterName = value; } }
    }

    /// <summary>服务器返回的教材章节树（"110"为成功）</summary>
    public class ChaptersResultModel
    {
        public string Result { get; set; }
        public ChaptersModelList Chapterlist { get; set; }
    }

    /// <summary>服务器返回的用户资源（"110"为成功）</summary>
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

    /// <summary>用户云盘中的资源</summary>
    public class RJCloudResourceModel
    {
        public string id { get; set; }
        public string name { get; set; }
        public string path { get; set; }
        public string folderId { get; set; }
        public bool forceDownload { get; set; }
        public int resType { get; set; }
    }

    /// <summary>教材详情页的图片</summary>
    public class ImageShowModel
    {
        public int? Index { get; set; }
        public string ThumbUrl { get; set; }
        public string BigUrl { get; set; }
        public string PCBigUrl { get; set; }
    }

    /// <summary>教材（或杂志）是否有新版本</summary>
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

    /// <summary>服务器对更新检查的应答（"110"为成功）</summary>
    public class TBIsUpdateResultModel
    {
        public string Result { get; set; }
        public List<TBIsUpdateModel> LstTbUpdate { get; set; }
    }

    /// <summary>更新检查时提交的已下载教材版本</summary>
    public class TBVersionParameterModel
    {
        public string Tbid { get; set; }
        public string ChapterIds { get; set; }
        public int TBVersion { get; set; }
        public int ResVersion { get; set; }
    }

    /// <summary>带T类型数据的通用服务器应答</summary>
    public class ResultModel<T>
    {
        public T Data { get; set; }
    }

    /// <summary>一次传输的计数（字节、时间、文件）</summary>
    public class TransportInfo
    {
        public long TransferBytesSize { get; set; }
        public long TransferDownTimeMilSec { get; set; }
        public int TransferFileCount { get; set; }
        public int TransferFinishCount { get; set; }
        /// <summary>最近一次应答的状态行</summary>
        public string LastResponse { get; private set; }

        public void LogResponse(WebResponse response)
        {
            var http = response as HttpWebResponse;
            LastResponse = http == null ? response?.ResponseUri?.ToString() : (int)http.StatusCode + " " + http.StatusDescription + " " + http.ResponseUri;
        }
    }

    /// <summary>
    /// 本地代码表的常量：CSID指定表（如"1016"，级联表为"CR001"），Code/Name/ParentCode指定条目；
    /// Prop以JSON保存级联数据。存于Constants表
    /// </summary>
    [Table("Constants")]
    public class ConstantsModel
    {
        public string CSID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string ParentCode { get; set; }
        public string Prop { get; set; }

        /// <summary>Prop转为嵌套的Hashtable（对象）和值；Prop为空时为null</summary>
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

    /// <summary>用户激活的教材（TextBookInfo表）</summary>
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

    /// <summary>用户在教材中看到的位置及显示方式（OpenBookHistory表）</summary>
    [Table("OpenBookHistory")]
    public class OpenBookHistoryModel
    {
        public string TbID { get; set; }
        public string UsreID { get; set; }
        public int PageNum { get; set; }
        public string FileName { get; set; }
        /// <summary>"1"单页，"2"双页</summary>
        public string SheetLayout { get; set; }
        public bool ResSwitch { get; set; }
        public string LastTime { get; set; }
    }

    /// <summary>"Dtp"书架中教材的下载记录（DownloadRecord表）</summary>
    [Table("DownloadRecord")]
    public class DownloadRecordTextbookModel
    {
        public string Id { get; set; }
        public string STATE { get; set; }
        public string DownloadTime { get; set; }
        public string ClassCategory { get; set; }
        public int DownloadType { get; set; }
    }

    /// <summary>保存在本地的点读答案资源（TopicResource表）</summary>
    [Table("TopicResource")]
    public class TopicResourceModel
    {
        public string AnswerId { get; set; }
        public string BookID { get; set; }
        public string UnitId { get; set; }
        public string MID { get; set; }
        /// <summary>答案数据的JSON</summary>
        public string Data { get; set; }
    }

    /// <summary>用户点击某条目的次数（OperateRecords表）</summary>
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
