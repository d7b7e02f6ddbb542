namespace SELMELIO.Enums
{
    /// <summary>用户资源的类型（云端的resType编号）</summary>
    public enum ResourceType
    {
    }

    /// <summary>拖拽资源的轨迹字符串中的标记（StringHelper.IsContain）</summary>
    public enum ResTraceType
    {
        Define = 1,
        Course = 2
    }

    /// <summary>用户资源的来源：本平台资源库或云盘</summary>
    public enum UserResourceSourceType
    {
        U_LANTEVAN,
        U_Center
    }
}
