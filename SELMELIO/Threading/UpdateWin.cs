namespace SELMELIO.Threading
{
    /// <summary>长时间工作在各步之间检查的暂停/停止标记</summary>
    public class ThreadProcInfo
    {
        public volatile bool IsPause;

        public volatile bool IsStop;
    }

    /// <summary>更新/导入工作的状态（导入循环检查ThreadProcUpdateInfo）</summary>
    public static class UpdateWin
    {
        public static ThreadProcInfo ThreadProcUpdateInfo { get; } = new ThreadProcInfo();
    }
}
