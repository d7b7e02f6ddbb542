/*
 * Declares two callback signatures: one takes a flag, one takes two strings.
 */
namespace lanvoto.reader.ViewModel
{
    public delegate void NotifyReset(bool bFlg);

    public delegate void UploadData(string resid, string zynrlx);
}
