/*
 * MyJournalsControl所用的MyJournalsViewModel书架部分：两个工作队列、列表分页(每页12本期刊)、
 * 出版社选项、删除通知与打开时间排序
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
            // 删除完成后在UI线程通知控件
            this.DelBookFinishCallBack = (book, result) => book.DispatcherInvoke(m => this.DeleteTbProgressEvent?.Invoke(book), null, false);
        }

        /// <summary>期刊删除完成时触发，参数为该期刊</summary>
        public event Action<TransferJournalModel> DeleteTbProgressEvent;

        /// <summary>当前页的期刊</summary>
        public ObservableCollection<TransferJournalModel> MyJournals { get; private set; }

        public int nPageCout { get; private set; }

        public int nCurrentPage { get; private set; }

        /// <summary>分页控件的页码按钮数</summary>
        public int nP { get; private set; }

        /// <summary>作为筛选文字显示的出版社</summary>
        public string PubName { get; set; } = "All";

        /// <summary>书架上期刊的出版社，All在前</summary>
        public ObservableCollection<string> PublisherGroup { get; private set; } = new ObservableCollection<string>();

        /// <summary>重新加载书架(年份SelectYear)并显示该页(默认第一页)</summary>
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

        /// <summary>从书架、磁盘与数据库删除期刊</summary>
        internal void DelMyMetares(TransferJournalModel tbModel)
        {
            this.DeleteTextBook(tbModel);
        }

        /// <summary>记录期刊(GUID或ReportID)的打开时间</summary>
        internal void UpdateJournalOpenTime(string tbId, string strOpentime)
        {
            foreach (TransferJournalModel book in this.TextbookList.Where(b => b.GUID == tbId || b.ReportID == tbId))
            {
                book.UpdateTime = strOpentime;
            }
        }

        /// <summary>按最近打开时间排列本页期刊，最新的在前</summary>
        internal void SortJournalList()
        {
            this.MyJournals = new ObservableCollection<TransferJournalModel>(this.MyJournals.OrderByDescending(b => b.UpdateTime, StringComparer.Ordinal));
            this.RaisePropertyChanged(nameof(MyJournals));
        }
    }
}
