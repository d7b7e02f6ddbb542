namespace SELMELIO.Utilities
{
    /// <summary>带发送者和一个值的事件（SELMELIO.Utilities.EventHandler&lt;T&gt;）</summary>
    public delegate void EventHandler<T>(object sender, T e);

    /// <summary>压缩进度：已完成文件数/文件总数</summary>
    public delegate void ZipProgressHandle(int currentIndex, int sumCount);

    /// <summary>解压进度：已完成字节数/总字节数</summary>
    public delegate void UnZipProgressHandle(long currentByte, long sumCountByte);

    /// <summary>用户资源上传/下载状态变化（通知标记）</summary>
    public delegate void NotifyInfo(string notifyFlg);

    /// <summary>用户头像已下载到给定路径</summary>
    public delegate void SetUserPhoto(string photoPath);

    /// <summary>正在下载/等待的教材数变化（调用方可不传参数）</summary>
    public delegate void NotifyDownloadCount(int count = 0);

    /// <summary>询问是否重试下载失败的教材</summary>
    public delegate bool QuestionRetryDownloadFail();

    /// <summary>部分资源下载失败后询问是否重试</summary>
    public delegate bool QuestionRetryResourceDownloadFail(int failResourceCount = 0);

    /// <summary>教材导出/打包进度（百分比）</summary>
    public delegate void SetProcess(string id, int progress);

    /// <summary>导入进度（百分比）</summary>
    public delegate void SetProcessValue(double value);

    /// <summary>向用户询问是/否</summary>
    public delegate bool ShowQuestionMessgae(string message);

    /// <summary>教材的缩略图文件已就绪</summary>
    public delegate void RefreshThumb(string tbId, string filePath);

    /// <summary>把下载失败的教材从"我的教材"中移除</summary>
    public delegate void RemoveTBFromMyTextBook(string tbId);

    /// <summary>导入一页的FDF批注</summary>
    public delegate bool ImportFDF(int pageIndex, string filePath);

    /// <summary>队列中的传输全部完成</summary>
    public delegate void AllIsFinished();
}
