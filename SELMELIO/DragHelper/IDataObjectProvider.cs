namespace SELMELIO.DragHelper
{
    /// <summary>Turns drag parameters into the object that is dropped.</summary>
    public interface IDataObjectProvider
    {
        object GetDataObject(object paras);
    }
}
