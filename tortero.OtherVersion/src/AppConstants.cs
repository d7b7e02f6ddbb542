/*
 * Process-wide settings held as static, settable properties, so any code can read or overwrite
 * them without an instance and without locking. Most start at "-1" until the code sets them while
 * it runs.
 */
namespace IxneRix
{
  internal class AppConstants
  {
    public AppConstants()
    {
    }

    internal static string CLIENT_ID { get; set; } = "-1";

    /// <summary>
    /// Overwritten with the order id text box contents on each login click, before the login
    /// request is sent.
    /// </summary>
    internal static string ORDER_NO { get; set; } = "-1";

    internal static string SERVER_URL { get; set; } = "jxw-sdk-web/saas";

    internal static string LOGIN_URL { get; set; } = "jxw-sdk-access-demo/LoginServlet";

    internal static string BOOK_ID { get; set; } = "-1";

    internal static string RESOURCE_ID { get; set; } = "-1";

    internal static string USER_ID { get; set; } = "-1";

    internal static string USER_RD { get; set; } = "-1";

    /// <summary>
    /// Both URL defaults point at localhost on port 18800.
    /// </summary>
    internal static string RemoteUrl { get; set; } = "http://localhost:18800/api/v1/version/getLastVersion";

    internal static string ENV { get; set; } = "-2";

    internal static string USER_ID_WELDEDEX { get; set; } = "-1";

    internal static string updateUserBookListUrl { get; set; } = "http://localhost:18800/api/user/test";

    internal static string VERSION { get; set; } = "2.0";

    internal static string ORDER_TYPE { get; set; } = "product";

    internal static int PAGE_NUMBER { get; set; } = -1;
  }
}
