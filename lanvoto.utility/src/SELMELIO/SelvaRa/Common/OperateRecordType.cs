namespace SELMELIO.SelvaRa.Common
{
    public class OperateRecordType
    {
        /// <summary>
        /// 打开我的教科书
        /// </summary>
        public const string OpenMyTextbook = "1220";
        /// <summary>
        /// 打开我的资源
        /// </summary>
        public const string OpenMyResource = "1320";
    }
}
