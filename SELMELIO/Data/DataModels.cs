using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.Data
{
    /// <summary>Answer data of a point-read resource (the data.json of a package answer), kept as read.</summary>
    public class LantevanPointReadAnswersInfoModelList
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Items { get; set; } = new Dictionary<string, JToken>();
    }
}

namespace SELMELIO.Data.DataModels
{
    /// <summary>A textbook row as exported to a package (BookInfo.json).</summary>
    public class TextBook
    {
        [Column("TextbookId")]
        public string BookId { get; set; }
        public string BookName { get; set; }
        public string ShortName { get; set; }
        public string CoverPath { get; set; }
        public int OrderNum { get; set; }

        /// <summary>Address of the cover picture shown on the shelf.</summary>
        [Ignore]
        public string BookImage { get; set; }

        [Ignore]
        public bool IsDownloadFinished { get; set; }
    }

    /// <summary>A point-read resource row of a textbook (table ResourceInfo).</summary>
    public class Resources : ResourceInfoModel
    {
    }

    /// <summary>A resource with the answer data that belongs to it, as exported to PageAnswerInfo.json.</summary>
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
