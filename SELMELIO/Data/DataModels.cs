using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>点读资源的答案数据（教材包答案的data.json），按原样保存</summary>
    public class LantevanPointReadAnswersInfoModelList
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Items { get; set; } = new Dictionary<string, JToken>();
    }
}

namespace SELMELIO.Data.DataModels
{
    /// <summary>导出到教材包的教材行（BookInfo.json）</summary>
    public class TextBook
    {
        [Column("TextbookId")]
        public string BookId { get; set; }
        public string BookName { get; set; }
        public string ShortName { get; set; }
        public string CoverPath { get; set; }
        public int OrderNum { get; set; }

        /// <summary>书架上显示的封面图片地址</summary>
        [Ignore]
        public string BookImage { get; set; }

        [Ignore]
        public bool IsDownloadFinished { get; set; }
    }

    /// <summary>教材的点读资源行（ResourceInfo表）</summary>
    public class Resources : ResourceInfoModel
    {
    }

    /// <summary>资源及其答案数据，导出到PageAnswerInfo.json</summary>
    public class AnswerResources
    {
        public AnswerResources(Resources resource, TopicResourceDataAccess topicResourceDA)
        {
            Resource = resource;
            TopicResourceModel topic = topicResourceDA.Get(resource.ResId);
            if (topic != null)
            {
                AnswerId = topic.AnswerId;
                MID = topic.MID;
                UnitId = topic.UnitId;
                Data = string.IsNullOrEmpty(topic.Data) ? null : JToken.Parse(topic.Data);
            }
        }

        public Resources Resource { get; set; }
        public string AnswerId { get; set; }
        public string MID { get; set; }
        public string UnitId { get; set; }
        public JToken Data { get; set; }
    }
}
