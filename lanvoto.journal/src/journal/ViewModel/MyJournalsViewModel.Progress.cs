using SELMELIO.SelvaRa.View;

namespace lanvoto.journal.ViewModel
{
    internal partial class MyJournalsViewModel
    {
        /// <summary>书架耗时操作(删除)的进度窗口</summary>
        public ProgressBox Prgdah { get; set; }
    }
}
