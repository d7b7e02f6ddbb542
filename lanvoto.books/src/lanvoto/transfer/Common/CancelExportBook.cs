namespace lanvoto.transfer.Common
{
    /// <summary>
    /// 是否取消该教材的导出（教材ID）
    /// </summary>
    public delegate bool CancelExportBook(string tbId);
}
