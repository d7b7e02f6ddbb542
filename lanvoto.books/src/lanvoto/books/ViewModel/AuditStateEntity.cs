/*
 * Holds one audit state code for binding; assigning State also recomputes the read-only StateText,
 * so the text always matches the code.
 */
using SELMELIO.Models;

namespace lanvoto.books.ViewModel
{
	/// <summary>
	/// 审核状态
	/// </summary>
	public class AuditStateEntity : BaseModel
	{
		private int state;
		/// <summary>
		/// 状态
		/// 1未通过
		/// 2待审核
		/// 3已通过
		/// </summary>
		public int State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
				// Codes other than 1, 2 or 3, such as 0, give an empty text.
				StateText = value == 1 ? "未通过" : value == 2 ? "待审核" : value == 3 ? "已通过" : string.Empty;
				OnPropertyChanged("State");
			}
		}
		/// <summary>
		/// 状态文字
		/// </summary>
		private string stateText;
        public string StateText
		{
			get
			{
				return stateText;
			}
			private set
			{
				stateText = value;
				OnPropertyChanged("StateText");
			}
		}

		public AuditStateEntity()
        {
		}
	}
}
