namespace SELMELIO.Models
{
    /// <summary>
    /// Whether a resource of the chapter tree can be downloaded; 3 (NoVersion): the licence (DRM data) holds no version of it,
    /// so it cannot be downloaded.
    /// </summary>
    public enum DownloadState
    {
        NoVersion = 3
    }
}
