using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class ResCommonNameResult
    {
        /// <summary>
        /// 常用文件名
        /// </summary>
        public string TxtName { get; set; }
        /// <summary>
        /// 常用文件路径
        /// </summary>
        public string CommonPath { get; set; }
    }
}
