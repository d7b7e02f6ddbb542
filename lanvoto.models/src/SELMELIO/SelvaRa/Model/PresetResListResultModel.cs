/*
 * Envelope of a preset resource list reply, holding the records, the result code and a nullable
 * page count.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class PresetResListResultModel
    {
        [JsonProperty("list")]
        public PresetResDataModelList PresetResDataModelList { get; set; }

        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code { get; set; }

        [JsonProperty("totalpage")]
        public int? TotalPage { get; set; }
    }
}
