using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SELMELIO.Configuration;
using SELMELIO.SelvaRa.Common;
using lanvoto.models;
using SELMELIO.Logs;
using SELMELIO.Utilities;

namespace SELMELIO.SelvaRa.Paramter {
    /// <summary>
    /// 公共变量
    /// </summary>
    public class CommonParamter {
        private static CommonParamter uniqueInstance;

        private static object _lock = new object();

        /// <summary>
        /// 默认音量
        /// </summary>
        public static readonly int DEFAULT_VOL = 100;

        /// <summary>
        /// 应用样式改变时触发
        /// </summary>
        public static EventHandler WhenAppStyleChanagedHandler;

        /// <summary>
        /// 是否隐藏书本操作
        /// </summary>
        public bool IsHiddenBookOperator;

        /// <summary>
        /// 课程是否正在上课
        /// </summary>
        public bool CourseIsClassing;

        /// <summary>
        /// 课程是否在线
        /// </summary>
        public bool CourseIsOnline;

        /// <summary>
        /// 课程包是否正在解析
        /// </summary>
        public bool CoursePackageIsParsing;

        /// <summary>
        /// 课程包扩展名
        /// </summary>
        public string CoursePackageExtension;

        /// <summary>
        /// 是否启用永中
        /// </summary>
        public bool IsYongZhongEnable;

        /// <summary>
        /// 数据传输配置类型
        /// </summary>
        public ExChangeEnum DataExChangeType {
            get;
            set;
        }

        public CommonParamter() {

        }

        /// <summary>
        /// 返回唯一实例
        /// </summary>
        public static CommonParamter Instance {
            get {
                if (uniqueInstance == null) {
                    lock (_lock) {
                        if (uniqueInstance == null) {
                            uniqueInstance = new CommonParamter();
                        }
                    }
                }
                return uniqueInstance;
            }
        }

        public List<ActivatedBookModel> ActivatedBooks {
            get;
            set;
        }

        #region "Cloud相关"
        /// <summary>
        /// Cloud统一分配的应用客户端Id
        /// </summary>
        public String ClientId {
            get;
            set;
        }

        /// <summary>
        /// 产品标识Id,非必填
        /// </summary>
        public String ProductId {
            get;
            set;
        }

        /// <summary>
        /// 应用客户端版本号
        /// </summary>
        public String ClientVersion {
            get;
            set;
        }

        /// <summary>
        /// 记录访问CLOUD返回的AccessToken的信息
        /// </summary>
        public AccessTokenModel AccToken {
            get;
            set;
        }

        /// <summary>
        /// 账户号
        /// </summary>
        public String LoginUserId {
            get;
            set;
        }

        /// <summary>
        /// 当前查看用户ID
        /// </summary>
        public String CurrentUserId {
            get;
            set;
        }

        /// <summary>
        /// 账户号
        /// </summary>
        public String LoginUserName {
            get;
            set;
        }

        /// <summary>
        /// 用户名密码
        /// </summary>
        public String LoginPsw {
            get;
            set;
        }

        /// <summary>
        /// 班级目录
        /// </summary>
        public String OrgsPath {
            get;
            set;
        }

        /// <summary>
        /// 班级ID
        /// </summary>
        public String OrgID {
            get;
            set;
        }

        /// <summary>
        /// 班级名称
        /// </summary>
        public String OrgName {
            get;
            set;
        }

        private bool defaultdouble = true;
        /// <summary>
        /// 电子课本双屏显示
        /// </summary>
        public Boolean IsDoubleSheet {
            get {
                return defaultdouble;
            }
            set {
                defaultdouble = value;
            }
        }

        /// <summary>
        /// 是否是授课模式,预览或批注 false：学生学习  true：老师授课教学
        /// </summary>
        public Boolean IsTeacher {
            get;
            set;
        }

        /// <summary>
        /// 是否学生学习model   false:非 true：是
        /// </summary>
        public Boolean IsStudent {
            get;
            set;
        }

        /// <summary>
        /// 用户的角色学生还是教师
        /// </summary>
        public String UserRole {
            get;
            set;
        }

        /// <summary>
        /// 顾客电话号码
        /// </summary>
        public String PhoneNumber {
            get;
            set;
        }

        /// <summary>
        /// 是否启用热区对应资源功能
        /// </summary>
        public Boolean ResSwitch {
            get;
            set;
        }

        /// <summary>
        /// 是否启用热区对应资源波浪动画状态
        /// </summary>
        public Boolean HotZoneSwitch {
            get;
            set;
        }

        private bool defaultseemybook = true;
        /// <summary>
        /// 老师可看全部答题开启
        /// </summary>
        public Boolean IsSeeMyBook {
            get {
                return defaultseemybook;
            }
            set {
                defaultseemybook = value;
            }
        }

        /// <summary>
        /// 获取当前网络状况
        /// </summary>
        public Boolean GetInternetState {
            get {
                return SELMELIO.HttpProxy.SELMELIOHttpWebRequest.IsConnectedToInternet();
            }
        }

        /// <summary>
        /// 头像路径变量
        /// </summary>
        public String UserPhotoPathName {
            get;
            set;
        }

        /// <summary>
        /// 当前登录用户显示姓名
        /// </summary>
        public String UserShowName {
            get;
            set;
        }

        /// <summary>
        /// 头像
        /// </summary>
        public String UserPhoto {
            get;
            set;
        }
        /// <summary>
        /// 默认头像(性别头像)
        /// </summary>
        public ImageSource UserDefaultPhoto {
            get;
            set;
        }
        /// <summary>
        /// 用户登录状态
        /// </summary>
        public String LoginStatus {
            get;
            set;
        }

        /// <summary>
        /// 是否账号绑定了手机
        /// </summary>
        public Boolean IsBindPhone {
            get;
            set;
        }

        /// <summary>
        /// 用户登录状态
        /// </summary>
        public Boolean IsLogin {
            get;
            set;
        }

        /// <summary>
        /// 是否是半登录状态，便是自己下载的
        /// </summary>
        public Boolean IsInClass {
            get;
            set;
        }

        /// <summary>
        /// 当前用户订阅名称
        /// </summary>
        public String CurrentSubscribedName {
            get;
            set;
        }

        /// <summary>
        /// 检测AccessToken是否已经存在
        /// </summary>
        public bool IsTokenExist {
            get {
                if (CommonParamter.Instance.AccToken == null || string.IsNullOrEmpty(CommonParamter.Instance.AccToken.Token))
                    return false;
                return true;
            }
        }
        #endregion
        /// <summary>
        /// 资源下载状态
        /// </summary>
        public int ResourceDownload {
            get {
                return 0;
            }
        }

        /// <summary>
        /// 读书空间下载根目录
        /// </summary>
        public string BookDir {
            get {
                return "";
            }
        }

        /// <summary>
        /// 电子书显示是否需要二维码
        /// </summary>
        public bool IsNeedQrCode { get; set; }

        /// <summary>
        /// 是否显示教学日志列表
        /// </summary>
        public bool IsJournalEnable {
            get {
                return false;
            }
        }

        /// <summary>
        /// 是否开启游客登录权限
        /// </summary>
        public bool IsVisitorLogin { get; set; }

        /// <summary>
        /// 功能接口是否可用
        /// </summary>
        public bool IsInterfaceUsable(string interfaceName) {
            object objInterVisible = ConfigExtension.GetSection("InterfacesInvisible", interfaceName);
            return (SELMELIO.Utilities.StringUtil.To<int>(objInterVisible, 0) == 0) ? true : false;
        }

        /// <summary>
        /// 是否为内部使用
        /// </summary>
        public Boolean IsInternalUse {
            get {
                return true;
            }
        }

        /// <summary>
        /// 选中的章节Id
        /// </summary>
        public String SelectChapterId {
            get;
            set;
        }

        /// <summary>
        /// Token失效时，是否自动关闭资源窗口
        /// </summary>
        public bool IsAutoCloseResWindowWhenTokenInvalid {
            get;
            set;
        }

        /// <summary>
        /// 当授权即将过期时，是否允许再打开资源
        /// </summary>
        public bool IsAllow2OpenResWindowWhenTokenInvalid {
            get;
            set;
        }

        /// <summary>
        /// package文件解压后的路径
        /// </summary>
        public string PackageFilePath {
            get;
            set;
        }

        /// <summary>
        /// 离线教辅是否全局的授课模式
        /// </summary>
        public bool IsTeaching {
            get;
            set;
        }

        /// <summary>
        /// 是否启用动态课程切片窗口
        /// </summary>
        public bool IsDynamicClipsWindowOpened { get; set; }

        /// <summary>
        /// 在线授权管理服务器的Host
        /// </summary>
        public string AuditServerHost { get; set; }

        /// <summary>
        /// 通过调取服务器时间算出的客户端和服务器的时间偏差
        /// </summary>
        public TimeSpan ServerTime { get; internal set; }

        /// <summary>
        /// 是否允许所有功能
        /// </summary>
        public bool IsAllPower { get; set; }

        /// <summary>
        /// 是否允许用户修改自己的信息
        /// </summary>
        public bool IsModifyUserInfoAuthor { get; set; }

        /// <summary>
        /// 是否允许
        /// </summary>
        public bool IsUseApp { get; set; }

        /// <summary>
        /// 租户Id
        /// </summary>
        public String TenantId {
            get;
            set;
        }

        public DateTime ServerEndTime { get; set; }

        /// <summary>
        /// 当前用户的学段
        /// </summary>
        public string UserXD { set; get; }

        /// <summary>
        /// 当前用户的学科
        /// </summary>
        public string UserXK { set; get; }

        /// <summary>
        /// token返回的用户有权限的学段
        /// </summary>
        public List<string> lstAuthorizeXD { set; get; }

        /// <summary>
        /// token返回的用户有权限的学科
        /// </summary>
        public List<string> lstAuthorizeXK { set; get; }

        /// <summary>
        /// 授权的出版社
        /// </summary>
        public List<string> lstAuthorizePublisher { set; get; }

        /// <summary>
        /// 授权的教辅.根据教辅返回的所属出版社，获取已经授权的教辅
        /// </summary>
        public List<string> lstAuthorizeBookIds { set; get; }

        /// <summary>
        /// 云编辑器笔记surface宽度
        /// </summary>
        public double NoteWidth {
            get;
            set;
        }

        /// <summary>
        /// 云编辑器笔记surface高度
        /// </summary>
        public double NoteHeight {
            get;
            set;
        }
    }
}
