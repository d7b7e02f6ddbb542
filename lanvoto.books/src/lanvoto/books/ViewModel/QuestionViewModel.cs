/*
 * Backs a question-feedback view with bindable textbook, chapter and audit-state selections, and
 * loads one page of question records from the server. GetQuestionList reads CurPageNum, so callers
 * set the page first. It then fills Questions, computes TotlePage and passes both page values to
 * the paging callback. currentKey is shared between calls so that a response for an older
 * textbook/chapter pair is discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using lanvoto.models;
using lanvoto.reader;
using lanvoto.utility;
using SELMELIO.HttpProxy;

namespace lanvoto.books.ViewModel
{
	public class QuestionViewModel : SELMELIO.Models.BaseModel
	{
		#region

		private string mOriTreeName;
		///<summary>
		/// 输入框内容
		/// </summary>
		public string OriTreeName
		{
			get
			{
				return mOriTreeName;
			}
			set
			{
				mOriTreeName = value;
				OnPropertyChanged("OriTreeName");
			}
		}

		private string mTbName;
		///<summary>
		///教辅名称
		/// </summary>
		public string TbName
		{
			get
			{
				return mTbName;
			}
			set
			{
				mTbName = value;
				OnPropertyChanged("TbName");
			}
		}

		private string mTbid;
		///<summary>
		///教辅id
		/// </summary>
		public string Tbid
		{
			get
			{
				return mTbid;
			}
			set
			{
				mTbid = value;
				OnPropertyChanged("Tbid");
			}
		}
		private AuditStateEntityList mAuditStateList;
		///<summary>
		///目录状态
		/// </summary>
		public AuditStateEntityList AuditStateList
		{
			get
			{
				return mAuditStateList;
			}
			set
			{
				// Notifies only when a different list instance is assigned.
				if (value != mAuditStateList)
				{
					mAuditStateList = value;
					OnPropertyChanged("AuditStateList");
				}
			}
		}
		private AuditStateEntity mSelectedAuditStateEntity;
		///<summary>
		///目录状态当前选择
		/// </summary>
		public AuditStateEntity SelectedAuditStateEntity
		{
			get
			{
				return mSelectedAuditStateEntity;
			}
			set
			{

				mSelectedAuditStateEntity = value;
				OnPropertyChanged("SelectedAuditStateEntity");

			}
		}

		private string mOriTreeCode;
		///<summary>
		/// 输入框内容
		/// </summary>
		public string OriTreeCode
		{
			get
			{
				return mOriTreeCode;
			}
			set
			{
				mOriTreeCode = value;
				OnPropertyChanged("OriTreeCode");
			}
		}

		private string mBookChapterInfo;
		/// <summary>
		/// 教辅目录章节信息
		/// </summary>
		public string BookChapterInfo
		{
			get { return mBookChapterInfo; }
			set { mBookChapterInfo = value; OnPropertyChanged("BookChapterInfo"); }
		}

		QuestionList questions;//问题列表
		QuestionListRoot questionListRoot;
		Question[] question_list;//列表

		private int mCurPageNum;//当前展示页
		/// <summary>
		/// 请求总数
		/// </summary>
		public static readonly int PAGESIZE = 20;

		private int mTotlePage;//总页数
		public QuestionList Questions
		{
			get { return questions; }
			set { questions = value; this.OnPropertyChanged("Questions"); }
		}

		public int CurPageNum
		{
			get { return mCurPageNum; }
			set { mCurPageNum = value; this.OnPropertyChanged("CurPageNum"); }
		}
		public int TotlePage
		{
			get { return mTotlePage; }
			set { mTotlePage = value; this.OnPropertyChanged("TotlePage"); }
		}

		/// <summary>
		/// Called after each load that returns questions, with the current page and the total page
		/// count.
		/// </summary>
		public SetPagingControl SetPagingControlCallBack
		{
			get { return mc; }
			set { mc = value; this.OnPropertyChanged("mc"); }
		}

		SetPagingControl mc;

		private string currentKey;

		#endregion
		///<summary>
		///获取问题反馈列表
		/// chapterId 章节 id 
		/// </summary>

		public void GetQuestionList(string tbId = "", string chapterId = "")
		{
			// A null id becomes empty and leaves currentKey unchanged; any other id, empty
			// included, sets the key to tbId_chapterId.
			if (tbId == null)
			{
				tbId = "";
			}
			else
			{
				this.currentKey = tbId + "_" + chapterId;
			}
			// Captured before the request so the check after it can tell whether another call
			// changed currentKey meanwhile and this result is stale.
			var id = this.currentKey;

			AjaxHelper<SELMELIO.Models.ResultModel<QuestionListRoot>> cc = new AjaxHelper<SELMELIO.Models.ResultModel<QuestionListRoot>>();
			// The page number and PAGESIZE go into the request through the setup callback; errors
			// are shown in a dialog, and the null checks below stop processing.
			var ret = cc.Get("/QuestionRecord/List/" + tbId + "/" + chapterId, p => { p.Pagenum = CurPageNum; p.Pagesize = PAGESIZE; }, onError: p =>
			{ SELMELIO.Windows.Controls.DialogWindow.Show(p.Message); });

			if (id != this.currentKey)return;
			if (ret == null)
			{
				return;
			}
			questionListRoot = ret.Data;
			if (questionListRoot == null)
			{
				return;
			}
			question_list = questionListRoot.QuestionList;
			// Total records divided by page size, rounded up: 45 records give 2.25, so 3 pages; 0
			// records give 0. This is set even when the question list is null.
			this.TotlePage = (int)Math.Ceiling(this.questionListRoot.Pagingparameter.Total / (double)PAGESIZE);
			if (question_list == null ) { return; }
			var ret_data = (from q in question_list select q.theme_name + " (" + q.question_times + ")").ToArray();
			Questions = new QuestionList();
			foreach (var q in question_list) Questions.Add(q);
			SetPagingControlCallBack?.Invoke(CurPageNum, TotlePage);
		}
	}
}
