using System;

namespace lanvoto.reader
{
    // Callbacks of the resource, note and GGB windows (the reader window's own are in src/ReaderDelegates.cs).
    public delegate bool SaveNoteData(string resId, string noteFile, string content, string title);
    public delegate Tuple<bool, string, string> SaveGGBRes(string base64, string caption, string resId, string savePath);
    public delegate void ActivityResSetData(string toolNum, string data, string arg1, string arg2);
    public delegate void OpenPyUserResById(string resId);
    public delegate void GetBookInfo(string bookId, string bookName, string xdId, string xkId, string keyword, string publisherId);
}

namespace SELMELIO.SelvaRa.ViewModel
{
    // 008 has a SetProcess() of its own in this namespace (another assembly).
    public delegate void SetProcess(int value);
}
