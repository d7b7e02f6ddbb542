/*
 * Reads a reply's result code and its _APP_RESULT integer as Score.
 */
using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
    public class ScoreResultModel
    {
        [JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Code { get; set; }
        [JsonProperty("_APP_RESULT")]
        public int Score { get; set; }
    }
}
