/*
 * Reads and writes objects as JSON by reflection, without consulting the target's own JSON
 * attributes. Writing turns the value into a token and writes it out. Reading creates a new
 * instance of the requested type and fills each public property that has both a getter and a
 * setter from the JSON property whose name matches without regard to case. Properties absent from
 * the JSON are reset to null or their type's default, except Version, which gets -1.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using lanvoto.models.LessonData.Card;
using Microsoft.Practices.Prism.ViewModel;
using System.Windows;
using System.Windows.Controls;
using SELMELIO.Enums;

namespace lanvoto.models.LessonData
{
    /// <summary>
    /// 资源页对象
    /// </summary>
    public class CoursewarePageDataJsonConverter : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// 是否强制为jsonCovert并设置其共享
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 写入json
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Objects and other tokens end up written the same way, as the token produced from the
            // value.
            JToken jt = JToken.FromObject(value);
            if (jt.Type != JTokenType.Object)
            {
                jt.WriteTo(writer);           //输出平面文本
            }
            else
            {
                JObject o = (JObject)jt;
                o.WriteTo(writer);
            }
        }

        /// <summary>
        /// 判断是否可以转换
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            // Accepts every type, so which values pass through depends only on where the converter
            // is attached.
            return true;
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
            // JObject.Load needs the reader at the start of a JSON object, so an array or plain
            // value here makes it throw.
            JObject jo = JObject.Load(reader);
            var version = jo.GetValue("Version");
            // A missing Version becomes -1, which the Version case below stores, since that
            // property is then absent too.
            int realVersion = version != null ? (int)version : -1;
            var targetObj = Activator.CreateInstance(objectType); //创建目标对象
            foreach (PropertyInfo p in objectType.GetProperties().Where(pi => pi.GetGetMethod() != null && pi.GetSetMethod() != null))
            {
                if (p.CanWrite && p.CanRead)//进行是否的允许写入的标识，只有为true的时候才能进行写入
                {
                    // Matching uses the current culture and ignores case, so "title" fills Title.
                    // If the JSON holds two names differing only in case, the first one wins.
                    JProperty jsonProperty = jo.Properties().FirstOrDefault(pr => string.Equals(pr.Name, p.Name, StringComparison.CurrentCultureIgnoreCase));  //属性名要对应，不考虑大小写
                    if (jsonProperty == null) //此属性值要设置为空
                    {
                        switch (p.Name)
                        {
                            case "Version":
                                p.SetValue(targetObj, realVersion, null);
                                break;
                            default:
                                // Passing null to a value-type property's setter stores its
                                // default, so a missing int becomes 0 and a missing bool becomes
                                // false. Attributes such as JsonIgnore do not stop this.
                                p.SetValue(targetObj, null, null);
                                break;
                        }

                    }
                    else if (jsonProperty.Value.Type == JTokenType.Null)
                    {
                        p.SetValue(targetObj, null, null);
                    }
                    else if (jsonProperty.Value.Type == JTokenType.Array || jsonProperty.Value.Type == JTokenType.Object || jsonProperty.Value.Type == JTokenType.String
                        || jsonProperty.Value.Type == JTokenType.Date)
                    {
                        JsonSerializer js = new JsonSerializer();
                        js.NullValueHandling = NullValueHandling.Ignore;
                        js.MissingMemberHandling = MissingMemberHandling.Ignore;
                        // Strings, arrays, objects and dates are converted by a fresh serializer
                        // that skips nulls and members the property type lacks; the serializer
                        // passed in is not used.
                        object propertyValue = jsonProperty.Value.ToObject(p.PropertyType, js);                                        //根据属性类型进行转化
                        p.SetValue(targetObj, propertyValue, null);
                    }
                    else
                    {
                        object rawValue = (jsonProperty.Value as JValue).Value;
                        // Numbers and booleans are unwrapped. An enum property takes the raw
                        // number via Enum.ToObject, and others go through Convert.ChangeType, so a
                        // JSON 2 held as a long becomes the int 2.
                        object propertyValue = p.PropertyType.IsEnum ? Enum.ToObject(p.PropertyType, rawValue) : Convert.ChangeType(rawValue, p.PropertyType);               //根据属性类型进行转化
                        p.SetValue(targetObj, propertyValue, null);
                    }
                }

            }
            return targetObj;
        }
    }
}
