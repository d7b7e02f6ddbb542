namespace lanvoto.transfer.Common
{
    /// <summary>Asked during an export: true to stop exporting the textbook.</summary>
    public delegate bool CancelExportBook(string tbId);
}
