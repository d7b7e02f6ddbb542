namespace WELDEDEX.TeacherBoard.CommonUI.ViewModels
{
    /// <summary>
    /// 倒计时剩余秒数，按 "分:秒" 两位显示
    /// </summary>
    public class TimeProcessCount
    {
        public TimeProcessCount(int totalSecond)
        {
            TotalSecond = totalSecond;
        }

        public int TotalSecond { get; set; }

        public string GetMinute()
        {
            return (TotalSecond / 60).ToString("00");
        }

        public string GetSecond()
        {
            return (TotalSecond % 60).ToString("00");
        }
    }
}
