using System;
using lanvoto.core.HttpModel.Response;
using lanvoto.core.Service.BLL;

namespace lanvoto.core.Service
{
    /// <summary>Lessons of a chapter's left menu, asked from the chapter info service by the page's method name.</summary>
    public class MyChapterRefresh
    {
        /// <summary>The answer of the last load; null when it failed.</summary>
        public ReturnChapters returnChapters;

        public void LoadMyChapterRefresh(string method, string chapterId, string arg1, string arg2)
        {
            returnChapters = CasBLL.Get<ReturnChapters>("cas/" + method + "?chapterId=" + Uri.EscapeDataString(chapterId ?? "")
                + "&arg1=" + Uri.EscapeDataString(arg1) + "&arg2=" + Uri.EscapeDataString(arg2));
        }
    }
}
