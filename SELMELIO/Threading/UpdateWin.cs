namespace SELMELIO.Threading
{
    /// <summary>Pause/stop flags that a long worker checks between steps.</summary>
    public class ThreadProcInfo
    {
        public volatile bool IsPause;

        public volatile bool IsStop;
    }

    /// <summary>State of the update/import work (ThreadProcUpdateInfo is checked by the import loops).</summary>
    public static class UpdateWin
    {
        public static ThreadProcInfo ThreadProcUpdateInfo { get; } = new ThreadProcInfo();
    }
}
