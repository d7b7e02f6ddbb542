/*
 * Holds an errno code, an errmsg text, a user name and an integer from djs, each bound to a JSON
 * key that differs from its property name.
 */
namespace SELMELIO.SelvaRa.Model
{
    public class UserGetVerificationCodeModel
    {
        private int errorNo;

        private string message;

        private string userName;

        private int mark;

        [Newtonsoft.Json.JsonProperty("errno")]
        public int ErrorNo { get => errorNo; set => errorNo = value; }
        [Newtonsoft.Json.JsonProperty("errmsg")]
        public string Message { get => message; set => message = value; }
        /// <summary>
        /// UserName is filled from oldUname, not from a userName key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("oldUname")]
        public string UserName { get => userName; set => userName = value; }
        [Newtonsoft.Json.JsonProperty("djs")]
        public int Mark { get => mark; set => mark = value; }
    }
}
