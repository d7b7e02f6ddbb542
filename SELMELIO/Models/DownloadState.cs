namespace SELMELIO.Models
{
    /// <summary>
    /// 章节树中的资源能否下载；3（NoVersion）：授权（DRM数据）中没有它的版本，不能下载
    /// </summary>
    public enum DownloadState
    {
        NoVersion = 3
    }
}
