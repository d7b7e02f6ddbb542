using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json;

namespace SELMELIO.Utilities
{
    /// <summary>
    /// 基于Newtonsoft.Json的JSON帮助类。创建实例开销很小；Instance为共享实例
    /// </summary>
    public class JsonHelper
    {
        public static JsonHelper Instance { get; } = new JsonHelper();

        /// <summary>读入JsonHelper的服务器应答中的"data"成员</summary>
        public object data { get; set; }

        /// <summary>SaveDownloadCommonResSuccess写入的标记文件所在目录</summary>
        internal static string FlagFolder { get; set; } = Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "SELMELIO");

        public static JsonHelper CreateInstance()
        {
            return new JsonHelper();
        }

        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T DeserializeJsonToObject<T>(string json)
        {
            return string.IsNullOrWhiteSpace(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        public static string Struct2Json(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T DeserializeObject<T>(string json)
        {
            return DeserializeJsonToObject<T>(json);
        }

        public T JsonsDeserialize<T>(string json)
        {
            return DeserializeJsonToObject<T>(json);
        }

        public T DeserializeJson<T>(string json)
        {
            return DeserializeJsonToObject<T>(json);
        }

        public T FromJson<T>(string json)
        {
            return DeserializeJsonToObject<T>(json);
        }

        public List<T> JSONStringToList<T>(string json)
        {
            return DeserializeJsonToObject<List<T>>(json) ?? new List<T>();
        }

        public string ListToJson<T>(IEnumerable<T> list)
        {
            return JsonConvert.SerializeObject(list);
        }

        public string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public string SerializeString<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public string ScriptSerialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public string ModelToString(object model)
        {
            return JsonConvert.SerializeObject(model);
        }

        /// <summary>把表转为对象数组，每行一个对象，以列名为键</summary>
        public string TableToJSON(DataTable table)
        {
            return table == null ? "[]" : JsonConvert.SerializeObject(table);
        }

        /// <summary>本机调用过SaveDownloadCommonResSuccess后为true</summary>
        public bool CheckDownloadCommonResIsSuccess()
        {
            return File.Exists(CommonResFlagFile);
        }

        public void SaveDownloadCommonResSuccess()
        {
            Directory.CreateDirectory(FlagFolder);
            File.WriteAllText(CommonResFlagFile, "1");
        }

        private static string CommonResFlagFile => Path.Combine(FlagFolder, "commonres.ok");
    }
}
