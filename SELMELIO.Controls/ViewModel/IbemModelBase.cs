using System;

namespace SELMELIO.Controls.ViewModel
{
    /// <summary>Paging data handed to a paging control: the page count and the page-change callback.</summary>
    public class IbemModelBase
    {
        public int PageCount { get; set; }

        public Action<int> PageChange { get; set; }
    }
}
