/*
 * Holds an application id, an integer version and a remark as plain get/set properties over
 * private fields, with no JSON attributes applied.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lanvoto.utility.Common
{
    public class AppVersionInfo
    {

        private string _appId;
        /// <summary>
        /// Stays 0 until a caller assigns a version.
        /// </summary>
        private int _version = 0;
        private string _remark;

        public string appId { get => _appId; set => _appId = value; }
        public int version { get => _version; set => _version = value; }
        public string remark { get => _remark; set => _remark = value; }
    }
}
