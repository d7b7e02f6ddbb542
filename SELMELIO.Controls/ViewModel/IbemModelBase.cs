using System;

namespace SELMELIO.Controls.ViewModel
{
    /// <summary>交给分页控件的分页数据：总页数和翻页回调</summary>
    public class IbemModelBase
    {
        public int PageCount { get; set; }

        public Action<int> PageChange { get; set; }
    }
}
