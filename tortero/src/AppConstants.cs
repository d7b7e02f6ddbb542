/*
 * Holds process-wide settings as mutable static fields that the whole app shares: client, order,
 * book, resource and user IDs, server paths, environment, version and page number. The ID fields
 * start as "-1" and are overwritten at runtime; the login control, for example, writes ORDER_NO.
 */
namespace IxneRix {
    internal class AppConstants {
        internal static string CLIENT_ID = "-1";
        //出版社id
        internal static string ORDER_NO = "-1";
        //订单号
        internal static string SERVER_URL = "jxw-sdk-web/saas";
        internal static string LOGIN_URL = "jxw-sdk-access-demo/LoginServlet";
        //授权码URL
        internal static string BOOK_ID = "-1";
        //教材id
        internal static string RESOURCE_ID = "-1";
        //外部可以传入教材的某一资源ID，内部的内容（章节或练习等）会定位到这个资源ID
        internal static string USER_ID = "-1";
        //用户ID
        internal static string USER_RD = "-1";
        //用户授权码
        internal static string RemoteUrl = "http://localhost:18800/api/v1/version/getLastVersion";  //查询教材插件是否有更新的web服务url地址
        /// <summary>
        /// Starts at "-2", unlike the other "-1" defaults.
        /// </summary>
        internal static string ENV = "-2";
        internal static string USER_ID_WELDEDEX = "-1";
        internal static string updateUserBookListUrl = "http://localhost:18800/api/user/test"; //更新用户本地图书文件列表的url
        internal static string VERSION = "2.1"; //教材精灵的版本号
        internal static string ORDER_TYPE = "product"; //Sass订单类型--产品购买
        internal static int PAGE_NUMBER = -1;
    }
}
