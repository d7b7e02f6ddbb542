/*
 * Plain data holder of five string properties, with no validation or logic linking their values.
 */
using SELMELIO.Models;
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class UploadUrlResultModel
    {
        private string _mAppResultOptCode;

        private string _mResultUrl;

        /// <summary>
        /// These two properties pass straight through to their private fields, so null or any
        /// string is stored and returned unchanged.
        /// </summary>
        public string _APP_RESULT_OPT_CODE { get => _mAppResultOptCode; set => _mAppResultOptCode = value; }
        public string RESULT_URL { get => _mResultUrl; set => _mResultUrl = value; }

        public string UploadUrl { get; set; }

        public string OverUrl { get; set; }

        public string ErrorMessage { get; set; }
    }
}
