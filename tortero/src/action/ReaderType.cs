/*
 * Two request kinds with explicit values; OpenBook is zero and so is the default.
 */
namespace IxneRix.action
{
    /// <summary>
    /// 客户端请求的类型
    /// </summary>
    public enum ReaderType
    {
        OpenBook = 0,

        ExportBook = 1

    }
}
