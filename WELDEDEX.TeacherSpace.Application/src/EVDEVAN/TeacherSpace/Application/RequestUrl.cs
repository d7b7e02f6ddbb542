/*
 * Collects the relative API paths the client calls on the teaching platform, grouped by service
 * prefix (course, media, conf, auth, bigdata), together with the RSA key strings. The paths are
 * meant to be joined to the base address that BaseAddress reads from the shared AppVersion
 * settings. RequestService roots its RestClient on that same base, so it passes
 * these constants as request resources rather than as full URLs. GetFileUrl is the one helper that
 * builds a complete, ready-to-fetch address.
 */
using System;
using WELDEDEX.TeacherSpace.Common;

namespace EVDEVAN.TeacherSpace.Application
{
    /// <summary>
    /// Holds only constants and static helpers and keeps no state, so every value is fixed at
    /// compile time except the base address, which BaseAddress reads from the shared setting each
    /// time it is called.
    /// </summary>
    public class RequestUrl
    {
        #region RSA私钥公钥
        /// <summary>
        /// RSA私钥
        /// </summary>
        public const string privateKey = "<RSA_PRIVATE_KEY_PLACEHOLDER>";

        /// <summary>
        /// RSA公钥
        /// </summary>
        public const string publicKey = "<RSAKeyValue><Modulus>MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCFYqnDAz/lZZNHytCcInrwMwBbUlMOs2JSYNDvoeV6AXWSRc85Fs/VNw9mnX9q9Ck39Ewt58ndQcXEIjl9rtb1hz34yDZXO0bKu03FCCGcmZ+y38Q1zTuYMu21OXiWIsXe+nImmwOU8fYoquP8o523YvSiU5wybXtDhkQqKGiIiQIDAQAB</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        #endregion
       

        #region 登录相关
        /// <summary>
        /// Course lookups and course-resource lists live under the /api/course/api/v1 prefix, and
        /// the last path segment names the action on the server.
        /// </summary>
        public const string GET_COURSE_BYID = "/api/course/api/v1/course/getCourseById";
        public const string GET_LIST_BYCOURSEID = "/api/course/api/v1/courseRelateResource/getListByCourseId";
        public const string GET_LISTFILE_BYCOURSEID = "/api/course/api/v1/courseRelateResource/getListFileIdByCourseId";

        public const string COURSE_STARTCOURSE = "api/course/api/v1/course/startCourse";
        public const string COURSE_ENDCOURSE = "/api/course/api/v1/course/endCourse";
        public const string GET_USER_INFO = "/api/course/api/v1/courseOfflineRecord/getCourseUserConfig";

        #endregion

        #region 课件下载
        /// <summary>
        /// GET_FILE is shared by GetFileUrl below and RequestService.GetFile, and both send an id,
        /// a type and a time-based value with it.
        /// </summary>
        public const string GET_FILE = "/api/course/api/v1/courseResource/necipub/getFile";
        public const string RESOURCE_ADDRESS = "/api/course/api/v1/courseResourceDownload/download";
        #endregion

        #region 课件替换
        /// <summary>
        /// Upload goes through the courseResource controller, while the replace calls go through
        /// courseRelateResource.
        /// </summary>
        public const string UPLOAD_COURSE_RESOURCE = "/api/course/api/v1/courseResource/uploadcCourseResource";
        public const string REPLACE_RESOURCE = "/api/course/api/v1/courseRelateResource/replaceResource";
        public const string REPLACE_COURSE_RESOURCE = "api/course/api/v1/courseRelateResource/replaceCourseResource";
        public const string REPLACE_RES_MESSAGE = "/api/course/api/v1/courseRelateResource/replaceResourceMessage";
        public const string GET_RESOURCE_NAME = "/api/course/api/v1/courseResource/getRecommentResourceName";
        #endregion

        #region 互动消息
        /// <summary>
        /// EXAM_TEST sits under a necipub segment, as do GET_FILE, GETTENANTS, GETSCHOOLLIST and
        /// ADDAUDITLOG.
        /// </summary>
        public const string EXAM_TEST = "/api/course/api/v1/courseExam/necipub/info";
        public const string HOMEWORK = "/api/course/api/v1/courseHomework/getHomeworkList";
        public const string ACTIVITY_INFO = "/api/course/api/v1/courseCorrectHomework/getActivityInfoByResourceId";
        #endregion

        #region//添加记录
        /// <summary>
        /// Export and open events are saved through courseOfflineRecord, the same controller that
        /// GET_USER_INFO reads the user config from.
        /// </summary>
        public const string ADD_EXPORT_RECORD = "/api/course/api/v1/courseOfflineRecord/saveOfflineExportRecord";
        public const string ADD_OPEN_RECORD = "/api/course/api/v1/courseOfflineRecord/saveOfflineOpenRecord";
        #endregion

        #region//消息大数据 
        /// <summary>
        /// This is the only path under the bigdata service prefix, unlike every other group here.
        /// </summary>
        public const string BIGDATA_SENDMESSAGE = "api/bigdata/v1/message/sendMsg";
        #endregion

        #region 媒资下载
        /// <summary>
        /// DOWNLOAD_RESOURCE is the endpoint that RequestService.DownloadFile sends the id and
        /// resourceName parameters to.
        /// </summary>
        public const string DOWNLOAD_RESOURCE = "/api/media/api/v1/media/downloadResource";
        public const string GET_MEDIA_INFO = "/api/media/api/v1/media/getMediaInfo";
        public const string GET_MEDIA_SIGNATUREURL = "/api/media/api/v1/media/getSignatureUrl";
        public const string MEDIA_CALLBACK = "/api/media/api/v1/media/callback";
        #endregion

        #region 获取图书云目录
        /// <summary>
        /// BOOL_CATALOG and BOOL_CATALOGCONF both go to the conf service rather than the course
        /// service.
        /// </summary>
        public const string BOOL_CATALOG = "/api/conf/api/v1/book/getBookCatalog";
        public const string BOOL_CATALOGCONF = "/api/conf/api/v1/book/getConfBookCatalogById";
        #endregion

       #region 获取图书资源
        public const string BOOK_INFO = "/api/conf/api/v1/bookFavorite/getMyFavoriteBookList";
        #endregion

        #region 用户登录api
        /// <summary>
        /// /登录
        /// </summary>
        public const string LOGIN = "/api/auth/api/v1/user/login";
        /// <summary>
        /// 获取 验证码
        /// </summary>
        public const string GETONECODE = "/api/auth/api/v1/user/getOneCode";
        /// <summary>
        /// 通过 短信验证码 进行登录
        /// </summary>
        public const string SHORTMESSAGELOGIN = "/api/auth/api/v1/user/shortMessageLogin";
        /// <summary>
        /// 获取 学校 信息
        /// </summary>
        public const string GETTENANTS = "/api/auth/api/v1/tenant/necipub/getTenants";
        /// <summary>
        /// 获取 忘记密码 验证码
        /// </summary>
        public const string GETCODEFORGETPASSWORD = "/api/auth/api/v1/user/forgetPassword";
        /// <summary>
        /// 验证短信验证码接口
        /// </summary>
        public const string VERIFYUSERINFO = "/api/auth/api/v1/user/verifyUserInfo";

        /// <summary>
        /// 重置密码
        /// </summary>
        public const string UPDATEPASSWORD = "/api/auth/api/v1/user/updatePassword";

        /// <summary>
        /// 根据地区code获取下属学校列表
        /// </summary>
        public const string GETSCHOOLLIST = "/api/auth/api/v1/unit/necipub/getSchoolList";
        /// <summary>
        /// 验证教师注册码
        /// </summary>
        public const string REGISTRATIONCODECHECK = "/api/auth/api/v1/registration/necipub/registrationCodeCheck";
        #endregion

        #region 微信扫描登录
        /// <summary>
        /// 微信扫描登录
        /// </summary>
        public const string WXLOGIN = "api/auth/api/v1/weixin/wxLogin";
        /// <summary>
        /// websocket
        /// </summary>
        public const string TOWXLOGIN = "/api/auth/api/v1/weixin/toWxLogin";
        /// <summary>
        /// websocket
        /// </summary>
        public const string TOWXPCLOGIN = "/api/auth/api/v1/weixin/toWxPadLogin";
        /// <summary>
        /// 获取 教材图书 教材课件
        /// </summary>
        public const string GET_TEXTBOOK_BYID = "api/conf/api/v1/book/necipub/getFile";
        #endregion

        #region 其他
        /// <summary>
        /// 退出登录
        /// </summary>
        public const string LOGOUT = "/api/auth/api/v1/user/logout";
        /// <summary>
        /// 添加operationlog
        /// </summary>
        public const string ADDAUDITLOG = "/api/course/api/v1/courseClient/necipub/addLog";

        /// <summary>
        /// 获取授权资源菜单
        /// </summary>
        public const string INDEX = "/api/auth/api/v1/user/index";

        /// <summary>
        /// 获取个人中心数据
        /// </summary>
        public const string GETPERSONALCENTER = "/api/course/api/v1/personalCenter/getPersonalCenter";

        /// <summary>
        /// 个人中心 开通数量
        /// </summary>
        public const string GETPOINTNUM = "/api/auth/api/v1/authPoint/getPointNum";

        /// <summary>
        /// 课件缩略图
        /// </summary>
        public const string SHOWTHUMBNAIL = "/api/media/api/v1/media/showThumbnail";
        #endregion

        #region 查询消息
        /// <summary>
        /// 查询未关闭消息总数
        /// </summary>
        public const string GETUNREADMESSAGENUM = "/api/conf/api/v1/commonMessageGroup/getUnreadMessageNum";
        #endregion

        /// <summary>
        /// 基地址
        /// </summary>
        /// <returns></returns>
        public static string BaseAddress()
        {
            // 所有路径常量共用的服务器根地址；RequestService 的 RestClient 每次使用时都以它为准
            return WELDEDEX.TeacherSpace.Common.HelperCommon.AppVersion.BaseAddress;
        }

        /// <summary>
        /// 获取文件地址
        /// </summary>
        /// <returns></returns>
        public static string GetFileUrl(string id,string type= "school")
        {
            // Joins base, GET_FILE and a query string. For example, id 42 with the default type
            // gives
            // {base}/api/course/api/v1/courseResource/necipub/getFile?id=42&type=school&getdate=
            // followed by the value ToTicks produces from DateTime.Now.
            return string.Format("{0}{1}?id={2}&type={3}&getdate={4}", BaseAddress().TrimEnd('/'), GET_FILE, id, type, DateTime.Now.ToTicks());
        }
    }
}
