using System;
using System.Windows;
using SELMELIO.Models;
using lanvoto.reader.ViewModel;

namespace lanvoto.reader
{
    public delegate void DelNote(int pageNum, string id);
    public delegate bool SaveNoteData(string resId, string noteFile, string content, string title);
    public delegate Tuple<bool, string, string> SaveGGBRes(string base64, string caption, string resId, string savePath);
    public delegate void ActivityResSetData(string toolNum, string data, string arg1, string arg2);
    public delegate void CreateGroupData(Window owner);
    public delegate void TurnPage(int pageIndex);
    public delegate void OpenPyUserResById(string resId);
    public delegate void GetBookInfo(string bookId, string bookName, string xdId, string xkId, string keyword, string publisherId);
    public delegate void ExecuteSearchEventHandler(TextSearchViewModel vm);

    public enum TextbookPageLayout
    {
        Single,
        Double
    }
}

namespace SELMELIO.SelvaRa.ViewModel
{
    public delegate bool ExportFDFByIndex(int pageIndex, string filePath);
    public delegate void DownnloadUserRes(UserResourceModel userRes);
    public delegate void SetProcess(int value);
}
