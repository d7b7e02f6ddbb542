/*
 * Reads only the result code from a reply's _APP_RESULT_OPT_CODE field.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class ReportResultModel
    {
         [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code { get; set; }
    }
}
