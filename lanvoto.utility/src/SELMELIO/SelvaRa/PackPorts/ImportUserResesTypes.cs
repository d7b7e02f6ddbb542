using System.IO;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 用户资源 (附图、附件、书签图片、批注) 在当前用户数据文件夹中的位置
    /// </summary>
    public static class Paths
    {
        private static string UserDir(string name)
        {
            return Path.Combine(LantevanPathHelper.GetResUserFolder(CommonParamter.Instance.LoginUserId ?? string.Empty), name) + Path.DirectorySeparatorChar;
        }

        public static string ImgResPath { get { return UserDir("Image"); } }
        public static string MedResPath { get { return UserDir("MedRes"); } }
        public static string BookMarkResPath { get { return UserDir("BookMark"); } }
        public static string UserAnnotationPath
        {
            get { return Path.GetDirectoryName(LantevanPathHelper.GetAnnotFolderPath(CommonParamter.Instance.LoginUserId ?? string.Empty, "x")); }
        }
    }

    /// <summary>
    /// 已有同名文件时的处理
    /// </summary>
    public enum UpdateResTypes
    {
        /// <summary>覆盖</summary>
        ForceUpdate
    }

    /// <summary>
    /// 导入时要保存的一个资源文件: 包中的文件 -> 用户资源位置 (ResPath; 只有文件名时在附图文件夹中)
    /// </summary>
    public class ResFilesModel
    {
        public ResFilesModel(string bookId, string chapterId, string srcPath, string resPath, string resType, double sizeKb,
            UpdateResTypes updateType, string source, string date)
        {
            SrcPath = srcPath;
            ResPath = resPath;
            UpdateType = updateType;
        }

        public string SrcPath { get; }
        public string ResPath { get; set; }
        public UpdateResTypes UpdateType { get; }
    }
}
