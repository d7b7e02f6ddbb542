/*
 * The shelf side of MyJournalsViewModel that MyJournalsControl uses: the two work queues, the pages of
 * the list (12 journals a page), the publisher choices, the delete notice and the open-time order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks.Dataflow;
using SELMELIO.Models;

namespace lanvoto.journal.ViewModel
{
    internal partial class MyJournalsViewModel
    {
        private const int PageSize = 12;

        public MyJournalsViewModel()
        {
            this.TextbookList = new ObservableCollection<TransferJournalModel>();
            this.MyJournals = new ObservableCollection<TransferJournalModel>();
            this.mStartPauseQueue = new ActionBlock<TransferJournalModel>(book => this.HandleStartPauseAction(book));
            this.mDownloadQueue = new ActionBlock<DownloadJournalPara>(para => this.ConsumeBookQueue(para));
            // A finished delete is told to the control on the UI thread.
            this.DelBookFinishCallBack = (book, result) => book.DispatcherInvoke(m => this.DeleteTbProgressEvent?.Invoke(book), null, false);
        }

        /// <summary>Raised with the journal once its delete is done.</summary>
        public event Action<TransferJournalModel> DeleteTbProgressEvent;

        /// <summary>The journals of the current page.</summary>
        public ObservableCollection<TransferJournalModel> MyJournals { get; private set; }

        public int nPageCout { get; private set; }

        public int nCurrentPage { get; private set; }

        /// <summary>Number of page buttons of the paging control.</summary>
        public int nP { get; private set; }

        /// <summary>Publisher shown as the filter text.</summary>
        public string PubName { get; set; } = "All";

        /// <summary>Publishers of the journals on the shelf, All first.</summary>
        public ObservableCollection<string> PublisherGroup { get; private set; } = new ObservableCollection<string>();

        /// <summary>Reloads the shelf (year SelectYear) and shows the page (first page by default).</summary>
        internal void LoadData(int nPageNum = 1)
        {
            this.Refresh(false, this.SelectYear);
            this.nPageCout = Math.Max(1, (this.TextbookList.Count + PageSize - 1) / PageSize);
            this.nCurrentPage = Math.Min(Math.Max(1, nPageNum), this.nPageCout);
            this.nP = this.nPageCout;
            this.MyJournals = new ObservableCollection<TransferJournalModel>(this.TextbookList.Skip((this.nCurrentPage - 1) * PageSize).Take(PageSize));
            this.RaisePropertyChanged(nameof(MyJournals));
        }

        internal void UpdatePublisherGroup()
        {
            this.PublisherGroup = new ObservableCollection<string>(new[] { "All" }.Concat(this.TextbookList.Select(b => b.PubComp).Where(p => !string.IsNullOrEmpty(p)).Distinct()));
            this.RaisePropertyChanged(nameof(PublisherGroup));
        }

        /// <summary>Deletes the journal from the shelf, the disk and the database.</summary>
        internal void DelMyMetares(TransferJournalModel tbModel)
        {
            this.DeleteTextBook(tbModel);
        }

        /// <summary>Notes when the journal (GUID or ReportID) was opened.</summary>
        internal void UpdateJournalOpenTime(string tbId, string strOpentime)
        {
            foreach (TransferJournalModel book in this.TextbookList.Where(b => b.GUID == tbId || b.ReportID == tbId))
            {
                book.UpdateTime = strOpentime;
            }
        }

        /// <summary>Puts the journals of the page in order of their last opening, latest first.</summary>
        internal void SortJournalList()
        {
            this.MyJournals = new ObservableCollection<TransferJournalModel>(this.MyJournals.OrderByDescending(b => b.UpdateTime, StringComparer.Ordinal));
            this.RaisePropertyChanged(nameof(MyJournals));
        }
    }
}
