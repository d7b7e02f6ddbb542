/*
 * Carries a status code and message as strings.
 */
namespace SELMELIO.SelvaRa.Common
{
     public  class ExpiredTokenRoot
       {
        /// <summary>
        /// Static, so shared by every instance; both codes start as empty strings.
        /// </summary>
        public static string ExpiredTokenCode = "";
        public static string InvalidTokenCode = "";

        public string statusCode { get; set; }
        public string msg { get; set; }
     }
}
