/*
 * Login data read from the server's JSON. Code, Ticket and UserId map to snake_case keys, and
 * Password and AutoLogin are skipped by Json.NET.
 */
using Newtonsoft.Json;

namespace IxneRix
{
  public class DemoLoginModel
  {
    [JsonProperty(PropertyName = "authorize_code")]
    public string Code { get; set; }

    [JsonProperty(PropertyName = "ticket")]
    public string Ticket { get; set; }

    [JsonProperty(PropertyName = "user_id")]
    public string UserId { get; set; }

    [JsonIgnore]
    public string Password { get; set; }

    [JsonIgnore]
    public bool AutoLogin { get; set; }
  }
}
