using System;
using SELMELIO.Attributes;

namespace lanvoto.models
{
	/// <summary>
	/// 用于获取导入教材包的记录
	/// 一个教材对应此实体，如果此实体的数据和与路径下的目录/demo_data/others/pkg.json的版本号一致，才认为可导入
	/// </summary>
	[Table("package_import")]
	public class PackageImportRecord
	{
		/// <summary>
		/// bookid
		/// </summary>
		[Column("PkgId"), PrimaryKey]
		public string PkgId { get; set; }
		/// <summary>
		/// 用户Id
		/// </summary>
		[Column("UserId")]
		public string UserId { get; set; }

		/// <summary>
		/// 获取此教材记录的版本
		/// </summary>
		[Column("Version")]
		public int Version { get; set; }

		/// <summary>
		/// 教材Id
		/// </summary>
		[Column("BookId")]
		public string BookId { get; set; }

		/// <summary>
		/// 本教材下的一个学习术语
		/// </summary>
		[Column("ChapterId")]
		public string ChapterId { get; set; }

		/// <summary>
		/// 导入教材包的时间
		/// </summary>
		[Column("ImportTime")]
		public DateTime ImportTime { get; set; }
	}
}
