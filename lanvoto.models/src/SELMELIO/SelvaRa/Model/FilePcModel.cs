using Newtonsoft.Json;

namespace SELMELIO.SelvaRa.Model
{
	public class FilePcModel
	{
		/// <summary>
		/// ID
		/// </summary>
		[JsonProperty("id")]
		public string ID { get; set; }

		[JsonProperty("tb_id")]
		public string TbId { get; set; }

		/// <summary>
		/// 文件类型
		/// </summary>
		[JsonProperty("file_type")]
		public string FileType { get; set; }

		/// <summary>
		/// 路径
		/// </summary>
		[JsonProperty("path")]
		public string Path { get; set; }

		/// <summary>
		/// 文件大小
		/// </summary>
		[JsonProperty("size")]
		public long Size { get; set; }

		/// <summary>
		/// md5
		/// </summary>
		[JsonProperty("md5")]
		public string md5 { get; set; }

		/// <summary>
		/// 加密方式
		/// </summary>
		[JsonProperty("encrpytion_type")]
		public string EncrpytionType { get; set; }

		/// <summary>
		/// 制作时间
		/// </summary>
		[JsonProperty("packfile_time")]
		public string PackfileTime { get; set; }

		/// <summary>
		/// 平台
		/// </summary>
		[JsonProperty("provider")]
		public string Provider { get; set; }

		/// <summary>
		/// 状态
		/// </summary>
		[JsonProperty("s_state")]
		public int State { get; set; }

		/// <summary>
		/// 创建者账号
		/// </summary>
		[JsonProperty("s_creator")]
		public string Creator { get; set; }
		/// <summary>
		/// 创建者名称
		/// </summary>
		[JsonProperty("s_creator_name")]
		public string CreatorName { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		[JsonProperty("s_create_time")]
		public string CreateTime { get; set; }

		/// <summary>
		/// 修改者账号
		/// </summary>
		[JsonProperty("s_modifier")]
		public string Modifier { get; set; }

		/// <summary>
		/// 修改者名称
		/// </summary>
		[JsonProperty("s_modifier_name")]
		public string ModifierName { get; set; }

		/// <summary>
		/// 修改时间
		/// </summary>
		[JsonProperty("s_modify_time")]
		public string ModifyTime { get; set; }

		[JsonProperty("preview")]
		public string Preview { get; set; }
	}
}
