namespace SELMELIO.Models
{
    /// <summary>
    /// 活动(H5)选中的资源, 以 JSON 列表交给网页
    /// </summary>
    public class ActivitySelectDataModel
    {
        public string Resid { get; set; }
        public string ResName { get; set; }
        public string CreatorName { get; set; }
        public string CreatorTime { get; set; }
    }
}
