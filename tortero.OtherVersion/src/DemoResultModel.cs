/*
 * Response envelope for the login call: the login click counts it a success only when State, read
 * from statusCode, equals "500110".
 */
using Newtonsoft.Json;

namespace IxneRix
{
  public class DemoResultModel
  {
    [JsonProperty(PropertyName = "msg")]
    public string Message { get; set; }

    [JsonProperty(PropertyName = "statusCode")]
    public string State { get; set; }

    [JsonProperty(PropertyName = "dataMap")]
    public DemoLoginModel LoginData { get; set; }
  }
}
