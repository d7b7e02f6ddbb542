using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using SELMELIO.Data;
using SELMELIO.DataAnalytics.DataAccess.Entities;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.ZaldeNix;

namespace lanvoto.transfer.Common
{
    public partial class ExportHelper
    {
        /// <summary>
        /// 章节是否计入导出: 有标题的才是章节 (教材文件与缩略图的下载记录没有标题)
        /// </summary>
        private static bool IsExpectChapterTitle(TransferChapterModel chapter)
        {
            return chapter != null && !string.IsNullOrEmpty(chapter.ChapterTitle);
        }

        /// <summary>
        /// 是否取消导出: 取消标志, 或取消导出的回调说该教材已取消
        /// </summary>
        private bool IsCancelExportBook(string bookId)
        {
            if (cancelExportBookCallBack != null && cancelExportBookCallBack(bookId))
            {
                BaseBookHelperRepository.Instance.IsCancelOnlineExportBook = true;
            }
            return BaseBookHelperRepository.Instance.IsCancelOnlineExportBook;
        }
    }

    /// <summary>
    /// 导出日志
    /// </summary>
    internal static class LogHandler
    {
        public static void WriteLog(string tag, string format, params object[] args)
        {
            LogHelper.WriteLog(tag + " " + string.Format(format, args));
        }

        public static void WriteExceptionLog(string tag, string message)
        {
            LogHelper.Instance.Error(tag + ": " + message);
        }
    }

    internal static class SystemHelper
    {
        public static string CurTime
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"); }
        }

        /// <summary>本程序只在电脑上运行</summary>
        public static bool IsPhoneDevice
        {
            get { return false; }
        }

        public static bool GetBoolValue(string value)
        {
            bool result;
            return value == "1" || (bool.TryParse(value, out result) && result);
        }
    }

    /// <summary>
    /// 本地数据的位置与网络状态
    /// </summary>
    internal static class SystemHighPara
    {
        public static bool HasInternet
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        public static string LocalNdPath
        {
            get { return LantevanPathHelper.GetDataDir(); }
        }

        public static string Jx_DetailResources
        {
            get { return Path.Combine(LocalNdPath, "Jx_DetailResources"); }
        }

        public static string NdManageResPath
        {
            get { return Path.Combine(LocalNdPath, "Image"); }
        }

        public static string NdFontPath
        {
            get { return Path.Combine(LocalNdPath, "Font"); }
        }
    }

    internal static class Constants
    {
        public static class Default
        {
            public const string Suffix = ".zip";
            public const string IndexFileName = "index.zip";
        }

        public static class NodeKey
        {
            public const string InteractiveTools = "InteractiveTools";
            public const string InteractiveTool = "InteractiveTool";
        }
    }

    internal static class PathHelper
    {
        /// <summary>
        /// 教材的本地文件夹: 书架记录的资源根目录 (下载时保存的位置), 没有时为导入教材的位置 Data\Lantevan\Textbooks\{bookId}
        /// </summary>
        public static string GetNativeDataDic(string bookId)
        {
            TransferTextbookModel book = new TransferTextBookDataAccess().GetTransferBookIsExists(bookId);
            if (book != null && !string.IsNullOrEmpty(book.TbResRootPath))
            {
                return book.TbResRootPath;
            }
            return Path.Combine(LantevanPathHelper.GetDataDir(), "Lantevan", "Textbooks", bookId);
        }

        /// <summary>书架上教材的本地文件夹</summary>
        public static string PhysicalPath(TransferTextbookModel book)
        {
            return GetNativeDataDic(book.ID ?? book.TBId);
        }
    }

    internal static class FileHelper
    {
        public static void FullDeleteFolder(string path)
        {
            Directory.Delete(path, true);
        }

        public static List<string> SearchFiles(string path, string searchPattern = "*", bool isIncludeFolder = false)
        {
            var option = isIncludeFolder ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            return Directory.Exists(path) ? Directory.GetFiles(path, searchPattern, option).ToList() : new List<string>();
        }
    }

    internal static class FileListExtensions
    {
        /// <summary>
        /// 加入文件夹中的文件: folders 由里到外, 如 Add(name, "sub", root) 加入 root\sub\name
        /// </summary>
        public static void Add(this List<string> files, string fileName, params string[] folders)
        {
            files.Add(Path.Combine(Enumerable.Reverse(folders).Concat(new[] { fileName }).ToArray()));
        }
    }

    /// <summary>
    /// 备份配置 (程序目录下的 ini 文件)
    /// </summary>
    internal class ConfigManager
    {
        public static ConfigManager Instance { get; } = new ConfigManager();

        /// <summary>
        /// ini 文件中某节的各行 (有 "=" 时取其后的值); 文件或节不在时为 null
        /// </summary>
        public List<string> ReadSection(string iniName, string section)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, iniName);
            if (!File.Exists(path))
            {
                return null;
            }
            List<string> lines = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    if (lines != null)
                    {
                        break;
                    }
                    if (string.Equals(line.Trim('[', ']'), section, StringComparison.OrdinalIgnoreCase))
                    {
                        lines = new List<string>();
                    }
                }
                else if (lines != null && line.Length > 0 && !line.StartsWith(";"))
                {
                    lines.Add(line.Substring(line.IndexOf('=') + 1).Trim());
                }
            }
            return lines;
        }
    }

    /// <summary>
    /// 教材状态文档 statusData.xml: 书架上下载完成的每本教材一个 Book 节点 (TextbookId, VersionId, IsBackup)
    /// </summary>
    internal class XmlDataHelper
    {
        public static XmlDataHelper Instance { get; } = new XmlDataHelper();

        public string BookStatus_Path
        {
            get { return Path.Combine(LantevanPathHelper.GetDataDir(), "statusData.xml"); }
        }

        /// <summary>最近查到状态的教材的版本</summary>
        public string VersionId { get; private set; }

        /// <summary>
        /// 打开 xml 文件; 教材状态文档每次打开时按书架重写, 只列下载完成的教材
        /// </summary>
        public XmlDocument OpenXmlDocument(string path)
        {
            var doc = new XmlDocument();
            if (path == BookStatus_Path)
            {
                XmlElement books = doc.CreateElement("Books");
                doc.AppendChild(books);
                foreach (TransferTextbookModel book in new TransferTextBookDataAccess().GetMyTextBooks()
                    .Where(b => b.TransProgress >= 100 || b.State == (int)TransferState.Finished || b.State == (int)TransferState.Transferred))
                {
                    XmlElement node = doc.CreateElement(SELMELIO.Resource.Properties.Resources.XmlElement_Book);
                    node.SetAttribute("TextbookId", book.ID);
                    node.SetAttribute("VersionId", book.Version.ToString());
                    node.SetAttribute("IsBackup", (!string.IsNullOrEmpty(book.NdBackup)).ToString());
                    books.AppendChild(node);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                doc.Save(path);
            }
            else if (File.Exists(path))
            {
                doc.Load(path);
            }
            return doc;
        }

        public XmlNode GetNodeByAttribute(XmlDocument doc, string attribute, string value)
        {
            foreach (XmlElement node in doc.GetElementsByTagName("*"))
            {
                if (node.GetAttribute(attribute) == value)
                {
                    VersionId = node.GetAttribute("VersionId");
                    return node;
                }
            }
            return null;
        }

        public XmlNodeList GetNodeListByName(XmlDocument doc, string name)
        {
            return doc.GetElementsByTagName(name);
        }

        public XmlNode GetNodeByName(string xmlPath, string name)
        {
            return OpenXmlDocument(xmlPath).GetElementsByTagName(name).Cast<XmlNode>().FirstOrDefault();
        }

        /// <summary>教材文件夹中的教材描述 {bookId}.xml</summary>
        public string GetBookXmlPath(string bookId)
        {
            return Path.Combine(PathHelper.GetNativeDataDic(bookId), bookId + ".xml");
        }
    }

    /// <summary>
    /// 正在导出的教材与导出的状态
    /// </summary>
    internal class BaseBookHelperRepository
    {
        public static BaseBookHelperRepository Instance { get; } = new BaseBookHelperRepository();

        public bool IsCancelOnlineExportBook { get; set; }

        public int ZipFileCount { get; set; }

        public TextbookModel TextbookModel { get; set; }
    }

    /// <summary>
    /// 教材的下载信息 (子资源, 参数)
    /// </summary>
    internal class DownLoadInfo
    {
        public List<string> LstSubResources { get; set; }

        public DataParaInfo TbParaInfo { get; set; } = new DataParaInfo();

        public bool IsDownloadBook { get; set; }
    }

    /// <summary>
    /// 教材课文文件的位置
    /// </summary>
    internal class ResourcesFiles
    {
        public string TextBaseDirectory
        {
            get { return Path.Combine(SystemHighPara.LocalNdPath, "Text"); }
        }

        public string TextTempDirectory
        {
            get { return Path.Combine(TextBaseDirectory, "Temp"); }
        }

        public string BookTextBasePath
        {
            get { return TextBaseDirectory; }
        }

        public Dictionary<string, string> DictExpendToc { get; } = new Dictionary<string, string>();
    }

    /// <summary>
    /// 导出时取已下载教材的文件
    /// </summary>
    internal class DownloadTextbookHelper
    {
        public static DownloadTextbookHelper Instance { get; } = new DownloadTextbookHelper();

        public DownLoadInfo DownLoadInfo { get; } = new DownLoadInfo();

        public ResourcesFiles ResourcesFiles { get; } = new ResourcesFiles();

        public bool IsCheckTwsForZip { get; set; }

        public bool isDownloadErr { get; set; }

        public bool isJGException { get; set; }

        /// <summary>
        /// 已下载教材的文件与文件夹 (教材文件夹下的各项, 打包时保留其下的结构)
        /// </summary>
        public void GetChpaterSubResForExport(string bookId, string versionId, List<string> files)
        {
            DownLoadInfo.TbParaInfo = new DataParaInfo { BookId = bookId, ChapterId = "999999", RootPath = PathHelper.GetNativeDataDic(bookId) };
            if (Directory.Exists(DownLoadInfo.TbParaInfo.RootPath))
            {
                files.AddRange(Directory.GetFileSystemEntries(DownLoadInfo.TbParaInfo.RootPath));
            }
        }

        /// <summary>把教材的文件复制到 destPath</summary>
        public bool ExportBookByDesPath(string bookId, string destPath)
        {
            return SELMELIO.SelvaRa.PackPorts.Utility.Overwrite(PathHelper.GetNativeDataDic(bookId), destPath, true);
        }

        /// <summary>把子资源 (文件或文件夹) 复制到 destPath</summary>
        public bool ExportBookResource(List<string> resources, string destPath, bool isOverWrite)
        {
            return resources.All(res => SELMELIO.SelvaRa.PackPorts.Utility.Overwrite(res, Path.Combine(destPath, Path.GetFileName(res)), isOverWrite));
        }

        public void DelFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }

    /// <summary>
    /// 课文 xml 转为 html
    /// </summary>
    internal class DiectionarySetText
    {
        private QueryResultMode mResult;

        /// <summary>读本地课文 xml (url 为其路径) 的文字; 文件不在时为 null</summary>
        public QueryResultMode ParseXmlFile(string url, string query, string bookId)
        {
            if (!File.Exists(url))
            {
                return null;
            }
            var doc = new XmlDocument();
            doc.Load(url);
            mResult = new QueryResultMode { BookId = bookId, Text = doc.DocumentElement == null ? string.Empty : doc.DocumentElement.InnerText };
            return mResult;
        }

        public void WriteHtmlFile(string htmlFile, string imageDir)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(htmlFile));
            File.WriteAllText(htmlFile, "<html><body><p>" + System.Net.WebUtility.HtmlEncode(mResult == null ? string.Empty : mResult.Text) + "</p></body></html>");
        }
    }

    internal class QueryResultMode
    {
        public string BookId { get; set; }

        public string Text { get; set; }
    }
}
