using System;

namespace lanvoto.books.Business
{
    /// <summary>
    /// 章节树中的资源点击通知
    /// </summary>
    public static class TextbookJsNotify
    {
        public static event Action<string> ResourceClick;

        public static void OnResourceClick(string resId)
        {
            ResourceClick?.Invoke(resId);
        }
    }
}
