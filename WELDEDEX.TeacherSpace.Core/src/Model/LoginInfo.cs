namespace WELDEDEX.TeacherSpace.Core.Model
{
    public class LoginInfo
    {
        /// <summary>
        /// 区划
        /// </summary>
        public string tenantId { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public string userName { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string password { get; set; }
        public int subSystemId { get; set; }
    }
}
