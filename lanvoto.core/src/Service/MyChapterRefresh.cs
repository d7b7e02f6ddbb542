using System;
using lanvoto.core.HttpModel.Response;
using lanvoto.core.Service.BLL;

namespace lanvoto.core.Service
{
    /// <summary>章节左侧菜单的课时，按页面的方法名向章节信息服务请求</summary>
    public class MyChapterRefresh
    {
        /// <summary>上次加载的应答，失败时为null</summary>
        public ReturnChapters returnChapters;

        public void LoadMyChapterRefresh(string method, string chapterId, string arg1, string arg2)
        {
            returnChapters = CasBLL.Get<ReturnChapters>("cas/" + method + "?chapterId=" + Uri.EscapeDataString(chapterId ?? "")
                + "&arg1=" + Uri.EscapeDataString(arg1) + "&arg2=" + Uri.EscapeDataString(arg2));
        }
    }
}
