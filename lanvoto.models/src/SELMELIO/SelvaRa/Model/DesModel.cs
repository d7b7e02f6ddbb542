/*
 * Carries a uuid and a date, both kept as strings and bound to lowercase JSON keys by Newtonsoft.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class DesModel
    {

        private string uuid;

        private string date;
        [Newtonsoft.Json.JsonProperty("uuid")]
        public string Uuid { get => uuid; set => uuid = value; }
        [Newtonsoft.Json.JsonProperty("date")]
        public string Date { get => date; set => date = value; }
    }
}
