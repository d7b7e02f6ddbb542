namespace SELMELIO.SelvaRa.Models
{
    /// <summary>
    /// 用户资源内容类别 (TcPic: 教材配图)
    /// </summary>
    public enum ContentType
    {
        Normal,
        TcPic
    }
}
