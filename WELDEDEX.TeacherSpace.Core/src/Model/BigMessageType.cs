/*
 * Names, as string constants, the keys and event ids used in usage-tracking messages. The shared
 * keys at the top, such as courseId, classId and coursewareId, name details about what the user
 * was working on. The grouped constants below are event ids for clicks and stays on the login
 * page, home page, local courseware, teaching page, sidebar, PC home page and whiteboard. Each
 * value is spelled exactly like its own constant name, so a value read back from a message can be
 * matched to its constant by text. Because these are const, their values are copied into calling
 * assemblies at compile time, so changing one means rebuilding those callers too.
 */
namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    /// Holds only constants and no instance state; callers read them through the type name, for
    /// example BigMessageType.teacher_click_sidebar_faq, so no instance is ever needed.
    /// </summary>
    public class BigMessageType
    {
        #region 共用
        /// <summary>
        /// Detail key for the current course id. When it is used as a key in a BigMessage's e_info,
        /// AddInfo's first-value-wins rule applies, so a second course id added to the same message
        /// is dropped.
        /// </summary>
        public const string courseId = "courseId";
        /// <summary>
        /// Detail key for a resource id. The text must match exactly what readers of the message
        /// look up, because dictionary lookups with the default string comparer are case-sensitive,
        /// and "resourceId" and "resourceid" would be different keys.
        /// </summary>
        public const string resourceId = "resourceId";
        /// <summary>
        /// Detail key for a class id. It follows the same exact-text rule as the other shared keys,
        /// and it appears only once in a message's details however many times it is added.
        /// </summary>
        public const string classId = "classId";
        /// <summary>
        /// Detail key for a book id. Here "bookId" is only a detail name inside a message; it is a
        /// different thing from the bookId properties on the book model types.
        /// </summary>
        public const string bookId = "bookId";
        /// <summary>
        /// Unlike the other shared keys, this one is all lower case. Its value is compared as exact
        /// text like the others, so spelling it with different capitals would record a separate,
        /// unmatched key.
        /// </summary>
        public const string loginerror = "loginerror";
        /// <summary>
        /// 教学类型（资料包。、课程包）
        /// </summary>
        public const string coursetype = "coursetype";

        /// <summary>
        /// 课件
        /// </summary>
        public const string coursewareId = "coursewareId";
        #endregion

        #region 登录页面

        /// <summary>
        /// 登录按钮，“记住密码”被勾选的ID
        /// </summary>
        public const string teacher_click_login_rememberpassword = "teacher_click_login_rememberpassword";
        /// <summary>
        /// 登录按钮，“记住密码”被取消的ID
        /// </summary>
        public const string teacher_click_login_rememberpasswordcancel = "teacher_click_login_rememberpasswordcancel";
        /// <summary>
        /// 登录按钮，“自动登录”被勾选的ID
        /// </summary>
        public const string teacher_click_login_automaticlogin = "teacher_click_login_automaticlogin";
        /// <summary>
        /// 登录按钮，“自动登录”被取消的ID
        /// </summary>
        public const string teacher_click_login_automaticlogincancel = "teacher_click_login_automaticlogincancel";
        /// <summary>
        /// 用户输入界面，账号登录按钮的ID
        /// </summary>
        public const string teacher_click_login_userid = "teacher_click_login_userid";
        /// <summary>
        /// 用户输入界面，手机登录按钮的ID
        /// </summary>
        public const string teacher_click_login_phone = "teacher_click_login_phone";
        /// <summary>
        /// 用户输入界面，省平台登录按钮的ID
        /// </summary>
        public const string teacher_click_login_cantonplatform = "teacher_click_login_cantonplatform";
        /// <summary>
        /// 省平台登录界面，点击地区的ID
        /// </summary>
        public const string teacher_click_login_code = "teacher_click_login_code";
        #endregion

        #region 首页

        /// <summary>
        /// 退出（再次点击，提示需要输入密码）的ID
        /// </summary>
        public const string teacher_click_homepage_exit = "teacher_click_homepage_exit";

        /// <summary>
        /// 选择入口（其他电子教材或其他资源）的ID
        /// </summary>
        public const string teacher_click_accessplatform = "teacher_click_accessplatform";
        /// <summary>
        /// 上课（点击上课，获取课堂作业列表完成之后）的ID
        /// </summary>
        public const string teacher_click_attendclass = "teacher_click_attendclass";
        /// <summary>
        /// 教材（本地教材，标准电子课本）的ID
        /// </summary>
        public const string teacher_click_teaching_opentextbook = "teacher_click_teaching_opentextbook";
        /// <summary>
        /// 上课（界面点击退出，出现确认提示弹框）的ID
        /// </summary>
        public const string teacher_click_teaching_esc = "teacher_click_teaching_esc";
        /// <summary>
        /// 上课（界面退出，确认提示弹框点击确认）的ID
        /// </summary>
        public const string teacher_click_teaching_escok = "teacher_click_teaching_escok";
        /// <summary>
        /// 备课（界面退出，点击上传云备份）的ID
        /// </summary>
        public const string teacher_click_lessonplanning_export = "teacher_click_lessonplanning_export";
        /// <summary>
        /// 备课（更新上传成功）的ID
        /// </summary>
        public const string teacher_click_lessonplanning_exportok = "teacher_click_lessonplanning_exportok";
        /// <summary>
        /// 备课（界面退出，取消上传云备份）的ID
        /// </summary>
        public const string teacher_click_lessonplanning_exportcancel = "teacher_click_lessonplanning_exportcancel";
        #endregion

        #region 本地课件

        /// <summary>
        /// 选择课件（确定）的ID
        /// </summary>
        public const string teacher_click_localcourse_selectcoursewareok = "teacher_click_localcourse_selectcoursewareok";
        /// <summary>
        /// 登录账号的ID
        /// </summary>
        public const string teacher_click_localcourse_loginaccount = "teacher_click_localcourse_loginaccount";
        /// <summary>
        /// 上课（本地课件在线状态下，直接进入上课环节）的ID
        /// </summary>
        public const string teacher_click_localcourse_attendclass = "teacher_click_localcourse_attendclass";

        #endregion

        #region 上课页

        /// <summary>
        /// 浮动框的“上一页”按钮的ID
        /// </summary>
        public const string teacher_click_teaching_last = "teacher_click_teaching_last";
        /// <summary>
        /// 浮动框的“下一页”按钮的ID
        /// </summary>
        public const string teacher_click_teaching_next = "teacher_click_teaching_next";
        /// <summary>
        /// 浮动框的“打开课件”（备课资源包）的ID
        /// </summary>
        public const string teacher_click_teaching_coursewareopen = "teacher_click_teaching_coursewareopen";
        /// <summary>
        /// 浮动框的“课件”的ID
        /// </summary>
        public const string teacher_click_teaching_coursewaremore = "teacher_click_teaching_coursewaremore";
        /// <summary>
        /// 浮动框的“打开课件”（课堂作业资源）的ID
        /// </summary>
        public const string teacher_click_teaching_resourceopen = "teacher_click_teaching_resourceopen";
        /// <summary>
        /// 置顶工具条（侧边栏）下拉按钮的ID
        /// </summary>
        public const string teacher_click_teaching_screenpulldown = "teacher_click_teaching_screenpulldown";
        /// <summary>
        /// 置顶工具条（侧边栏）收回按钮的ID
        /// </summary>
        public const string teacher_click_teaching_screenretract = "teacher_click_teaching_screenretract";
        /// <summary>
        /// 浮动框的“全屏”的ID
        /// </summary>
        public const string teacher_click_teaching_fullscreen = "teacher_click_teaching_fullscreen";
        /// <summary>
        /// 浮动框的“全屏esc”（左上角的退出按钮）的ID
        /// </summary>
        public const string teacher_click_teaching_fullscreenesc = "teacher_click_teaching_fullscreenesc";
        /// <summary>
        /// 浮动框的“PPT快捷键”上一页的ID
        /// </summary>
        public const string teacher_click_teaching_pptprepage = "teacher_click_teaching_pptprepage";
        /// <summary>
        /// 浮动框的“PPT快捷键”下一页的ID
        /// </summary>
        public const string teacher_click_teaching_pptnextpage = "teacher_click_teaching_pptnextpage";
        /// <summary>
        /// 浮动框的“PPT快捷键”跳转页面的ID
        /// </summary>
        public const string teacher_click_teaching_pptskippage = "teacher_click_teaching_pptskippage";
        /// <summary>
        /// 上课停留的ID
        /// </summary>
        public const string teacher_stay_teaching = "teacher_stay_teaching";
        #endregion

        #region 侧边栏
        /// <summary>
        /// 常见问题的ID
        /// </summary>
        public const string teacher_click_sidebar_faq = "teacher_click_sidebar_faq";
        /// <summary>
        /// 官方订阅号的ID
        /// </summary>
        public const string teacher_click_sidebar_officialsubscription = "teacher_click_sidebar_officialsubscription";
        /// <summary>
        /// 官方客服的ID
        /// </summary>
        public const string teacher_click_sidebar_officialservice = "teacher_click_sidebar_officialservice";
        /// <summary>
        /// 消息通知的ID
        /// </summary>
        public const string teacher_click_sidebar_newsinform = "teacher_click_sidebar_newsinform";
        /// <summary>
        /// 设置
        /// </summary>
        public const string teacher_click_sidebar_set = "teacher_click_sidebar_set";
        /// <summary>
        /// 刷新
        /// </summary>
        public const string teacher_click_sidebar_refresh = "teacher_click_sidebar_refresh";
        #endregion

        #region PC首页

        /// <summary>
        /// 点击录制发布的ID
        /// </summary>
        public const string teacher_click_homepage_telteaching = "teacher_click_homepage_telteaching";
        #endregion

        #region 学科白板 （新版）
        /// <summary>
        /// 点击学科白板的ID
        /// </summary>
        public const string teacher_click_newwhiteboard = "teacher_click_newwhiteboard";
        /// <summary>
        /// 点击选择的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_select = "teacher_click_newwhiteboard_select";
        /// <summary>
        /// 点击画笔的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_brush = "teacher_click_newwhiteboard_brush";
        /// <summary>
        /// 点击橡皮的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_eraser = "teacher_click_newwhiteboard_eraser";
        /// <summary>
        /// 点击“区域删除”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_eraserarea = "teacher_click_newwhiteboard_eraserarea";
        /// <summary>
        /// 点击“撤销”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_eraserrevoke = "teacher_click_newwhiteboard_eraserrevoke";
        /// <summary>
        /// 点击“恢复”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_eraserrestore = "teacher_click_newwhiteboard_eraserrestore";
        /// <summary>
        /// 点击“清空”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_eraserempty = "teacher_click_newwhiteboard_eraserempty";
        /// <summary>
        /// 点击倒计时按钮的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_timer = "teacher_click_newwhiteboard_timer";
        /// <summary>
        /// 倒计时设置界面点击“开始”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_timercountdownstart = "teacher_click_newwhiteboard_timercountdownstart";
        /// <summary>
        /// 倒计时遥控器点击“暂停”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_timercountdownpause = "teacher_click_newwhiteboard_timercountdownpause";
        /// <summary>
        /// 倒计时遥控器点击“继续”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_timercountdowncontinue = "teacher_click_newwhiteboard_timercountdowncontinue";
        /// <summary>
        /// 点击倒计时遥控器“结束”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_timerover = "teacher_click_newwhiteboard_timerover";
        /// <summary>
        /// 点击开启授课信号的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_telteaching = "teacher_click_newwhiteboard_telteaching";
        /// <summary>
        /// 点击“手机卡如何搜到我的PC白板？”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_telteachinglookinstruction = "teacher_click_newwhiteboard_telteachinglookinstruction";
        /// <summary>
        /// 点击“知道了”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_telteachinglookinstructionknow = "teacher_click_newwhiteboard_telteachinglookinstructionknow";
        /// <summary>
        /// 点击“手机扫一扫，有但不限于“学科白板、课堂作业、测验、实时监测、随堂练、希沃授课小组”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_telteachingok = "teacher_click_newwhiteboard_telteachingok";
        /// <summary>
        /// 点击“拖至视频课内屏幕区域直接显示”的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_tract = "teacher_click_newwhiteboard_tract";
        /// <summary>
        /// 点击视频课内“展开”按钮的ID
        /// </summary>
        public const string teacher_click_newwhiteboard_unfold = "teacher_click_newwhiteboard_unfold";
        #endregion
    }
}
