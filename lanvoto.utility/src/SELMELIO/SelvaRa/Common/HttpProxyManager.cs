namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 媒体资源的本地代理 (MediaPlayerHelper.ResProxy)
    /// </summary>
    public class HttpProxyManager
    {
    }
}
