namespace SELMELIO.DragHelper
{
    /// <summary>把拖拽参数转换为放下的对象</summary>
    public interface IDataObjectProvider
    {
        object GetDataObject(object paras);
    }
}
