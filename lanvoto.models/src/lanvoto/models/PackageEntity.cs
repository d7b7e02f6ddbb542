using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELMELIO.Models;
using lanvoto.models.LessonData;

namespace lanvoto.models
{
	public class PackageEntity
	{
		/// <summary>
		/// 教材服务接口用户Id
		/// </summary>
		public string CurrentUserId { get; set; }

		/// <summary>
		/// 当前学习册Id
		/// </summary>
		public string CurrentChapterId { get; set; }

		/// <summary>
		/// 本地所有章节信息
		/// </summary>
		public ChaptersModelList ChaptersModels { get; set; }

		/// <summary>
		/// 本学习册的资源信息(点读书课本涉及的资源)
		/// </summary>
		public List<ResourcesModel> Resources { get; set; }

		/// <summary>
		/// 本学习册用户涉及到的批注信息
		/// </summary>
		public List<UserResourceModel> UserResourceModels { get; set; }
		/// <summary>
		/// 课件信息，课件只可能有本地格式的
		/// </summary>
		public ObservableCollection<CoursewarePageGroup> CourseWareResources { get; set; }
	}
}
