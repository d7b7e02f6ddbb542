using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using SELMELIO.Models;

namespace lanvoto.reader
{
    // 阅读器窗口(BaseBookReader及其工具窗口)的回调与事件
    public delegate void SortMyTextBook();

    public delegate void UpdateMyTextBookOpenTime(string bookId, string openTime);

    public delegate void SetOwnerVisibility(Visibility visibility);

    public delegate void NotifyOpenBookReuslt(bool isSuccess, string bookId, string message);

    public delegate void CreateGroupData(Window owner);

    public delegate void GotoPage(int pageNum);

    public delegate void TurnPage(int pageIndex);

    public delegate void ChapterSelectedHandle(string bookId, List<string> chapterIds);

    public delegate void SetBookChapterInfo(Tuple<string, string, string, string, string> bookChapterInfo);

    public delegate void DelNote(int pageNum, string noteId);

    public delegate void OpenNote(string noteId, int pageNum, float x, float y);

    public delegate void GetThumbRect(Rectangle thumbRect, Rectangle selectionRect);

    public delegate bool ExportFDFByIndex(int pageIndex, string fdfFile);

    public delegate void DownnloadUserRes(UserResourceModel userResource);

    public delegate void OpenPyUserRes(UserResourceModel userResource);

    public enum TextbookPageLayout
    {
        Single,
        Double
    }
}

namespace lanvoto.reader.View.UserControls
{
    // TextbookOperator菜单弧的Tag字符串，用Enum.Parse解析
    public enum MainMenusTypes
    {
        HighlightType,
        PushpinType,
        CaptureType,
        BookMarkType,
        SpotlightType,
        PencilType,
        PencilColorRed,
        PencilColorYellow,
        PencilColorBlue,
        PencilColorBlack,
        PencilLine,
        PencilCurve,
        PencilWidth3,
        PencilWidth6,
        PencilWidth10,
        HighlightColorYellow,
        HighlightColorGreen,
        HighlightColorBlue,
        HighlightColorPink,
        EraserType,
        ClearType,
        PushpinListType,
        PushpinInputType
    }

    public delegate void LogoEventHandelre();
}
