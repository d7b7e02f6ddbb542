using System;

namespace lanvoto.reader
{
    // 资源、笔记与GGB窗口的回调(阅读器窗口自身的在src/ReaderDelegates.cs中)
    public delegate bool SaveNoteData(string resId, string noteFile, string content, string title);
    public delegate Tuple<bool, string, string> SaveGGBRes(string base64, string caption, string resId, string savePath);
    public delegate void ActivityResSetData(string toolNum, string data, string arg1, string arg2);
    public delegate void OpenPyUserResById(string resId);
    public delegate void GetBookInfo(string bookId, string bookName, string xdId, string xkId, string keyword, string publisherId);
}

namespace SELMELIO.SelvaRa.ViewModel
{
    // lanvoto.books在此命名空间中另有自己的SetProcess()(另一程序集)
    public delegate void SetProcess(int value);
}
