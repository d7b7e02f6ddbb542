namespace lanvoto.models.LessonData.Card
{
    /// <summary>
    /// 编辑元素数据
    /// </summary>
    public interface IEditorItemData
    {
    }
}
