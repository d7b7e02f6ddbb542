namespace WELDEDEX.TeacherSpace.Core.Model
{
    /// <summary>
    /// 找回密码：修改密码请求
    /// </summary>
    public class UpdatePasswordInfo
    {
        public string code { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public string repeatPassword { get; set; }
        public string telNum { get; set; }
    }
}
