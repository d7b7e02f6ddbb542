namespace lanvoto.core.Converters
{
    /// <summary>
    /// 教材复原（预览）审批状态
    /// </summary>
    public static class RestorationParaKeyWordConst
    {
        public const int EBOOK_PREVIEW_STATUS_NONE = 0;
        public const int EBOOK_PREVIEW_STATUS_SUBMITED = 1;
        public const int EBOOK_PREVIEW_STATUS_PASSED = 2;
        public const int EBOOK_PREVIEW_STATUS_SAVE = 3;
        public const int EBOOK_PREVIEW_STATUS_REJECT = 4;
    }
}
