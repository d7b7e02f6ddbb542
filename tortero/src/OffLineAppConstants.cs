/*
 * Holds static fields that any code in the assembly can read and overwrite, and every reader sees
 * the latest assignment. Most identifiers start as "-1", ENV starts as "-2", and PAGE_NUMBER
 * starts as -1.
 */
namespace IxneRix
{
    class OffLineAppConstants
    {
        internal static string CLIENT_ID = "-1";

        internal static string ORDER_NO = "-1";

        /// <summary>
        /// This and LOGIN_URL are paths without scheme or host, so they must be joined to a base
        /// address before use.
        /// </summary>
        internal static string SERVER_URL = "jxw-sdk-web/saas";

        internal static string LOGIN_URL = "jxw-sdk-access-demo/LoginServlet";

        internal static string BOOK_ID = "-1";

        internal static string RESOURCE_ID = "-1";

        internal static string USER_ID = "-1";

        internal static string USER_RD = "-1";

        /// <summary>
        /// Unlike the relative paths above, this is an absolute URL with a fixed local port.
        /// </summary>
        internal static string RemoteUrl = "http://localhost:18800/api/v1/version/getLastVersion";

        internal static string ENV = "-2";

        internal static string USER_ID_WELDEDEX = "-1";
        internal static string updateUserBookListUrl = "http://localhost:18800/api/user/test";//内部测试地址

        internal static string VERSION = "2.1";

        internal static string ORDER_TYPE = "product";

        internal static int PAGE_NUMBER = -1;
    }
}
