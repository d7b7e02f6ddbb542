using Newtonsoft.Json;
using SELMELIO.Utilities.Tools;

namespace SELMELIO.SelvaRa.Model
{
    public class ReturnJsonUserResourcesModel
    {
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Result { get; set; }
    }
}
