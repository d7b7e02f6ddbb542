using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lanvoto.models.LessonData.CoursewareData
{
    /// <summary>
    /// 资源页内容的类型
    /// </summary>
    public enum ResourceType
    {
        HTML
    }

    /// <summary>
    /// 网页资源 (资源页内容)
    /// </summary>
    public class HTMLResource
    {
        public ResourceType ResType { get; set; }

        /// <summary>
        /// 其余字段原样保留
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> Values { get; set; }
    }
}
