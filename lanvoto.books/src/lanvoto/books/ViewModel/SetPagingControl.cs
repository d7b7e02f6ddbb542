namespace lanvoto.books.ViewModel
{
    /// <summary>
    /// 设置分页控件（当前页，总页数）
    /// </summary>
    public delegate void SetPagingControl(int curPageNum, int totalPage);
}
