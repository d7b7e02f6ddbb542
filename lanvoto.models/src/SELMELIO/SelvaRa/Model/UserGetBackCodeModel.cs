/*
 * Binds errmsg and errno to Message and ErrorNumber, both strings; UserGetVerificationCodeModel
 * reads the same errno key as an int.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class UserGetBackCodeModel
    {
        private string message;

        private string errorNumber;

        [Newtonsoft.Json.JsonProperty("errmsg")]
        public string Message { get => message; set => message = value; }
        [Newtonsoft.Json.JsonProperty("errno")]
        public string ErrorNumber { get => errorNumber; set => errorNumber = value; }
    }
}
