namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    /// 记住的登录用户（登录窗口以 XML 保存）
    /// </summary>
    public class RememberUserInfo
    {
        public bool AutomaticLogon { get; set; }
        public bool RememberPwd { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public string tenantId { get; set; }
    }
}
