namespace SELMELIO.Utilities
{
    /// <summary>Event with a sender and one value (SELMELIO.Utilities.EventHandler&lt;T&gt;).</summary>
    public delegate void EventHandler<T>(object sender, T e);

    /// <summary>Zip progress: files done of all files.</summary>
    public delegate void ZipProgressHandle(int currentIndex, int sumCount);

    /// <summary>Unzip progress: bytes done of all bytes.</summary>
    public delegate void UnZipProgressHandle(long currentByte, long sumCountByte);

    /// <summary>Upload/download state change of a user resource ("notify flag").</summary>
    public delegate void NotifyInfo(string notifyFlg);

    /// <summary>The user's photo was downloaded to the given path.</summary>
    public delegate void SetUserPhoto(string photoPath);

    /// <summary>Number of textbooks downloading/waiting changed (callers may pass nothing).</summary>
    public delegate void NotifyDownloadCount(int count = 0);

    /// <summary>Asks whether to retry a failed textbook download.</summary>
    public delegate bool QuestionRetryDownloadFail();

    /// <summary>Asks whether to retry after some resources failed to download.</summary>
    public delegate bool QuestionRetryResourceDownloadFail(int failResourceCount = 0);

    /// <summary>Export/pack progress of a textbook in percent.</summary>
    public delegate void SetProcess(string id, int progress);

    /// <summary>Import progress in percent.</summary>
    public delegate void SetProcessValue(double value);

    /// <summary>Asks the user a yes/no question.</summary>
    public delegate bool ShowQuestionMessgae(string message);

    /// <summary>A textbook's thumbnail file is ready.</summary>
    public delegate void RefreshThumb(string tbId, string filePath);

    /// <summary>Removes a textbook (whose download failed) from "my textbooks".</summary>
    public delegate void RemoveTBFromMyTextBook(string tbId);

    /// <summary>Imports the FDF annotations of one page.</summary>
    public delegate bool ImportFDF(int pageIndex, string filePath);

    /// <summary>Every queued transfer has finished.</summary>
    public delegate void AllIsFinished();
}
