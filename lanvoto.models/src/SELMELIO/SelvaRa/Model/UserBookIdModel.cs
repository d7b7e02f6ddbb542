/*
 * Holds a tbId and the _APP_RESULT_OPT_CODE value, typed here as a string where other models use
 * int.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class UserBookIdModel
    {
        private string tbId;

        private string result;
        [Newtonsoft.Json.JsonProperty("tbId")]
        public string Tbid { get => tbId; set => tbId = value; }
        [Newtonsoft.Json.JsonProperty("_APP_RESULT_OPT_CODE")]
        public string Result { get => result; set => result = value; }
    }
}
