/*
 * Reads only the _APP_RESULT_OPT_CODE result code from a reply into Result.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class ReturnJsonUserResourcesModel
    {
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Result { get; set; }
    }
}
