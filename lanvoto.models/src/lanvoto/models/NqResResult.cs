/*
 * Describes the fields of the textbook resource download response: an explanatory message, the
 * resource model and a result code.
 */
using Newtonsoft.Json;
using SELMELIO.Models;
using SELMELIO.Enums;

namespace lanvoto.models
{
    /// <summary>
    /// 课本资源下载接口返回的数据对象
    /// </summary>
    public class NqResResult
    {
        
        /// <summary>
        /// 从网站返回的解释信息
        /// </summary>
        public string _APP_RESULT_OPT_INFO
        {
            get;
            set;
        }
        /// <summary>
        /// 资源Model
        /// </summary>
        public ResourcesModel res_info
        {
            get;
            set;
        }
        /// <summary>
        /// 网站返回的值。没有用，所以设置为int类型
        /// </summary>
        public int _APP_RESULT_OPT_CODE
        {
            // Being an int, this holds 0 until something sets it.
            get;
            set;
        }
    }

}
