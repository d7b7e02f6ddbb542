/*
 * Maps the login endpoint's JSON reply, a message, a status code and the login data, to the JSON
 * names set by the attributes.
 */
using Newtonsoft.Json;

namespace IxneRix
{
    public class DemoResultModel
    {
        [JsonProperty("msg")]
        public string Message { get; set; }

        [JsonProperty("statusCode")]
        public string State { get; set; }

        /// <summary>
        /// LoginControl passes this on only when State is "500110".
        /// </summary>
        [JsonProperty("dataMap")]
        public DemoLoginModel LoginData { get; set; }
    }

    public class DemoLoginModel
    {
        [JsonProperty("authorize_code")]
        public string Code { get; set; }

        [JsonProperty("ticket")]
        public string Ticket { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// Neither read from nor written to JSON, so it is set only in code.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }

        [JsonIgnore]
        public bool AutoLogin { get; set; }
    }
}
