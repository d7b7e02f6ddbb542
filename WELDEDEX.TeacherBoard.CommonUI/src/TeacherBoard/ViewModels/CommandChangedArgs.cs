/*
 * Holds a command name and its data, both as plain strings.
 */
namespace TeacherBoard.ViewModels
{
    /// <summary>
    /// 截屏命令参数
    /// </summary>
    public class CommandChangedArgs
    {
        public string Command { get; set; }
        public string Data { get; set;}
    }
}
