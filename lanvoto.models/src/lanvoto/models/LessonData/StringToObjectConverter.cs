/*
 * Turns the JSON object under a page's Content into a typed resource chosen by its ResType field,
 * and writes a content object back as a JSON object.
 */
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Linq;
using lanvoto.models.LessonData.CoursewareData;

namespace lanvoto.models.LessonData
{
    /// <summary>
    /// 字符串转换为对象
    /// </summary>
    public class StringToObjectConverter : JsonConverter
    {
        /// <summary>
        /// 写入json
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
                // CoursewarePageData skips a null Content when writing, so no null arrives here
                // from that property. The value must serialize to a JSON object.
                JObject jo = JObject.FromObject(value);
                jo.WriteTo(writer);
        }
        /// <summary>
        /// 读取json
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jo = JObject.Load(reader);
            if (jo.HasValues)
            {
                var code = (string)jo["ResType"];
                // ResType must be present and parse, with matching case, as a ResourceType, or
                // Enum.Parse throws. Only HTML yields an object (an HTMLResource); any other type,
                // and an empty object, give null.
                var resTypeEnum = (ResourceType)Enum.Parse(typeof(ResourceType), code);
                switch (resTypeEnum)
                {
                    case ResourceType.HTML:
                        return jo.ToObject<HTMLResource>();
                    default:
                        break;
                }
            }
            return null;
        }
        /// <summary>
        /// 判断目标类型是否为什么类型，决定是否进行转换
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
