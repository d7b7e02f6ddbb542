/*
 * Turns local resource paths into relative paths and server storage paths, and finds the folder
 * that holds a file. GetConvertPath and GetConvertWjUrlPath both add a default file name to a
 * folder path, call GetRelativeFileName and strip a leading separator. GetRelativeFileName picks a
 * layout from the fourth path segment from the end and passes some results through
 * CreateRelativeFileName. GetServerSaveDir cuts a path after a known folder marker, and
 * GetResDirPathByFullPath drops the file name.
 */
using System;
using System.Linq;

namespace SELMELIO.ZaldeNix
{
	public class PathHelper
	{
		/// <summary>
		/// 转化路径
		/// </summary>
		/// <param name="strPath">要转化的原路径</param>
		/// <returns>转化后的路径</returns>
		public static string GetConvertPath(string strPath)
		{
			string content = strPath;

			if (string.IsNullOrEmpty(strPath))
				return content;

			// A folder path gets the default file name, so "a\b\" becomes "a\b\1.swf".
			if (strPath.EndsWith(@"/") || strPath.EndsWith(@"\"))
				content += "1.swf";

			var strRelativeFileName = GetRelativeFileName(content);

			if (strRelativeFileName.StartsWith(@"\"))
				strRelativeFileName = strRelativeFileName.Substring(1);

			return strRelativeFileName;
		}

		/// <summary>
		/// 转化路径,专用于课件Wj.txt中的URL,特意加个路径方法,因为确保文件存在性要传成全路径
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns></returns>
		public static string GetConvertWjUrlPath(string strPath)
		{
			string content = strPath;

			if (string.IsNullOrEmpty(strPath))
				return content;

			if (strPath.EndsWith(@"/") || strPath.EndsWith(@"\"))
				content += "1.swf";

			// 去掉"res" + "\\"这4个字符
			string strTempPath = content.Substring(4);

			var strRelativeFileName = GetRelativeFileName(strTempPath);

			if (strRelativeFileName.StartsWith(@"\"))
				strRelativeFileName = strRelativeFileName.Substring(1);
            // Both separator kinds are stripped here, while GetConvertPath strips only a
            // backslash.
            if (strRelativeFileName.StartsWith("/"))
                strRelativeFileName = strRelativeFileName.Substring(1);
			return strRelativeFileName;
		}

		/// <summary>
		/// 去掉资源根目录,获取资源的相对路径
		/// </summary>
		/// <param name="strPath"></param>
		/// <returns></returns>
		public static string GetRelativeFileName(string strPath)
		{
			if (string.IsNullOrEmpty(strPath))
			{
				return "";
			}

			// Slashes are turned into backslashes and empty segments are removed, so "C:/d//x"
			// gives C:, d, x.
			var strArry = strPath.Replace("/", @"\").Split(new[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);

			// Paths with fewer than four segments give an empty string, and so does a
			// fourth-from-last segment that matches no rule.
			if (strArry.Length < 4)
				return "";

			var strFileName = strArry[strArry.Length - 1];
			var strWorkName = strArry[strArry.Length - 3];
			var strArry4Name = strArry[strArry.Length - 4];

			// The checks run in a fixed order on a lowercase substring, so the first match wins.
			// For example, "C:/data/mp3/W1/x/a.mp3" has "mp3" fourth from the end and "W1" third,
			// and gives "W1\mp3\a.mp3".
			if (strArry4Name.ToLower().Contains("mp3"))
			{
				return strWorkName + @"\mp3\" + strFileName;
			}
			if (strArry4Name.ToLower().Contains("jpg"))
			{
				return strWorkName + @"\jpg\" + strFileName;
			}
			if (strArry4Name.ToLower().Contains("answer"))
			{
				var strArry2Name = strArry[strArry.Length - 2];
				return CreateRelativeFileName(strArry4Name + @"\" + strArry2Name + @"\" + strFileName);
			}
			if (strArry4Name.ToLower().Contains("codes") ||
			    strArry4Name.ToLower().Contains("download") || 
                strArry4Name.ToLower().Contains("temp"))
			{
				var strArry2Name = strArry[strArry.Length - 2];
				return CreateRelativeFileName(strArry4Name + @"\" + strArry2Name + @"\" + strFileName);
			}
			// Any segment containing "res", "Resources" among them, is written as "res".
			if (strArry4Name.ToLower().Contains("resources") || strArry4Name.ToLower().Contains("res"))
			{
				var strArry2Name = strArry[strArry.Length - 2];
				return CreateRelativeFileName("res" + @"\" + strArry2Name + @"\" + strFileName);

			}
			if (strArry4Name.ToLower().Contains("user"))
			{
				var strArry2Name = strArry[strArry.Length - 2];
				var strArry3Name = strArry[strArry.Length - 3];
				return @"user\" + strArry3Name + @"\" + strArry2Name + @"\" + strFileName;

			}
			return string.Empty;
		}

		/// <summary>
		/// 创建资源相对路径
		/// </summary>
		/// <param name="strRelativeFileName"></param>
		/// <returns></returns>
		public static string CreateRelativeFileName(string strRelativeFileName)
		{
			string content;
			// The first seven characters are replaced by "jpg\", so "images\a\b.jpg" becomes
			// "jpg\a\b.jpg".
			if (strRelativeFileName.IndexOf("images", StringComparison.OrdinalIgnoreCase) >= 0)
				content = @"jpg\" + strRelativeFileName.Substring(7);
			else
				content = strRelativeFileName;

			return content;
		}


		/// <summary>
		/// 获取文件的相对路径，通过目录标志分割【User || Work】
		/// </summary>
		/// <param name="strFilePath"></param>
		/// <returns></returns>
		public static string GetServerSaveDir(string strFilePath)
		{
			if (string.IsNullOrWhiteSpace(strFilePath))
			{
				return null;
			}
			strFilePath = strFilePath.Replace("/", @"\");

			var directory = "";
			var index = strFilePath.IndexOf(@"User\");
			var deviationLength = 4; 

			// Later checks overwrite earlier ones, so a path holding both "\Temp\" and
			// "\Download\" uses Download.
			directory = strFilePath.Contains(@"\Codes\") ? "Codes" : directory;
			directory = strFilePath.Contains(@"\Res\") ? "Res" : directory;
			directory = strFilePath.Contains(@"\Resources\") ? "Resources" : directory;
			directory = strFilePath.Contains(@"\Temp\") ? "Temp" : directory;
			directory = strFilePath.Contains(@"\Download\") ? "Download" : directory;


			// With no folder marker, the code looks for "User\" and then "Work\". If neither is
			// found, it returns null.
			if (string.IsNullOrWhiteSpace(directory))
			{ 
				index = strFilePath.IndexOf(@"User\");
				if (index == -1)
				{
					index = strFilePath.IndexOf(@"Work\");
					if (index == -1)
					{
						return null;
					}
					deviationLength = 4;
					directory = "Work";
				}
				else
				{
					deviationLength = 4;
					directory = "User";
				}

			}
			else
			{
				index = strFilePath.IndexOf(directory);
				deviationLength = directory.Length;
			}
			// The cut falls just after the marker name and keeps the separator that follows. For
			// example, "D:\App\Codes\a\b.swf" gives "\a\b.swf".
			return strFilePath.Substring(index + deviationLength);
		}


		/// <summary>
		/// 通过资源完整路径 文件名 返回资源文件夹完整路径
		/// </summary>
		/// <param name="strFullPath"></param>
		/// <returns></returns>
		public static string GetResDirPathByFullPath(string strFullPath)
		{
			var stringArr = strFullPath.Replace("/", @"\").Split('\\');
			var lastStr = stringArr[stringArr.Count() - 1];
			strFullPath = strFullPath.Replace("/", @"\");
			// Every occurrence of the last segment is removed, and the trailing separator stays.
			var strResDirPath = strFullPath.Replace(lastStr, "");
			return strResDirPath;
		}
	}
}
