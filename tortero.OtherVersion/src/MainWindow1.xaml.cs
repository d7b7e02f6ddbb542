/*
 * Defines a WPF window that makes itself the application's main window and gives an embedded CEF
 * browser its start address. It also defines two plain holders: process-wide settings kept in
 * mutable static fields, and a message describing a book, a chapter and its download outcome. The
 * window and holders share no state here.
 */
using lanvoto.books.View;
using lanvoto.core.View.TextBookReader;
using System.Windows;
using System.Windows.Controls;


using SELMELIO.Logs;
using SELMELIO.Windows;
using Xilium.CefGlue.WindowsForms;

namespace IxneRix
{
    /// <summary>
    /// MainWindow1.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow1: Window
    {
        private TextBookReader mTextBookReader;

        private CefWebBrowser cefBrowser;

        /// <summary>
        /// InitializeComponent must run first so the XAML-declared content exists before the window
        /// is registered and the browser is set up.
        /// </summary>
        public MainWindow1()
        {
            InitializeComponent();
            //使用指定的应用程序的Current属性
            //检索与当前线程关联的应用程序对象。
            Application.Current.MainWindow = this;   //设置主窗口 打开小窗体需要

            cefBrowser.StartUrl = "https://downloads.example/download.html";
        }
    }

    /// <summary>
    /// Every field is internal static and not readonly, so each value is shared across the process
    /// and any code in the assembly can overwrite it; instances add no state.
    /// </summary>
    internal class OffLineAppConstants
    {
        public OffLineAppConstants()
        {

        }
        //客户端ID
        internal static string CLIENT_ID = "-1";
        //订单号
        internal static string ORDER_NO = "-1";
        //公司平台服务URL
        internal static string SERVER_URL = "jxw-sdk-web/saas";
        //登录公司平台URL
        internal static string LOGIN_URL = "jxw-sdk-access-demo/LoginServlet";
        //书籍ID
        internal static string BOOK_ID = "-1";
        //资源ID
        internal static string RESOURCE_ID = "-1";
        //用户ID P2P处理
        internal static string USER_ID = "-1";
        //用户类型  1 -- R 2 -- D
        internal static string USER_RD = "-1";
        //网 远程地址
        internal static string RemoteUrl = "http://localhost:18800/api/v1/version/getLastVersion";

        /// <summary>
        /// Defaults to "-2", unlike the "-1" of the ID-like fields.
        /// </summary>
        internal static string ENV = "-2";

        /// <summary>
        /// 正式服务器 用户ID
        /// </summary>
        internal static string USER_ID_WELDEDEX = "-1";

        internal static string updateUserBookListUrl = "http://localhost:18800/api/user/test";
        /// <summary>
        /// 通讯版本   老师端 1.0 学生端 2.0
        /// </summary>
        internal static string VERSION = "2.0";

        internal static string ORDER_TYPE = "product";

        /// <summary>
        /// The only numeric setting; every other field holds text.
        /// </summary>
        internal static int PAGE_NUMBER = -1;
    }


    /// <summary>
    /// Property bag with no validation; BookSize is a long while ChapterSize is a string.
    /// </summary>
    public class OffLineLantevanMessage
    {
      
        /// <summary>
        /// 书名
        /// </summary>
        public string BookName { get; set; }
        /// <summary>
        /// 书大小
        /// </summary>
        public long BookSize { get; set; }
        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName { get; set; }
        /// <summary>
        /// 文件章节大小
        /// </summary>
        public string ChapterSize { get; set; }
        /// <summary>
        /// 是否下载章节成功
        /// </summary>
        public bool HasDownloadAuth { get; set; }

        /// <summary>
        /// 资源SDK过期错误信息
        /// </summary>
        public string ErrorMsg { get; set; }
    }

}
