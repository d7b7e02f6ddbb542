using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;

namespace lanvoto.core
{
    /// <summary>
    /// 提示的场合
    /// </summary>
    public enum MediaState
    {
        None,
        NetError,
        SecondaryToolbar
    }
}

namespace lanvoto.core.Global
{
    public enum MessageBoxResult4
    {
        OK,
        Cancel
    }

    /// <summary>
    /// 对话框（消息中的 HTML 标记不显示）
    /// </summary>
    public static class DilogHelper
    {
        public static void ShowDialogInformation(Window owner, string message)
        {
            CustomMessageBox.Info(StripTags(message), owner: owner);
        }

        public static MessageBoxResult4 ShowDialogQuestion(Window owner, string message)
        {
            return CustomMessageBox.Question(StripTags(message), "确定", "取消", owner) ? MessageBoxResult4.OK : MessageBoxResult4.Cancel;
        }

        private static string StripTags(string message)
        {
            return Regex.Replace(message ?? "", "<[^>]*>", "").Trim();
        }
    }

    /// <summary>
    /// 警告提示
    /// </summary>
    public static class MediaWarnningHelper
    {
        public static void Play(Window owner, MediaState state, string message)
        {
            CustomMessageBox.Info(message, owner: owner);
        }
    }

    public static class ControlHelper
    {
        /// <summary>
        /// 窗口居中于所属窗口
        /// </summary>
        public static void CenterWindowOnOwner(Window window, Window owner)
        {
            if (owner != null && owner != window)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        /// 控件所在的窗口（尚未显示时为主窗口）
        /// </summary>
        public static Window GetCurrentDlgWin(DependencyObject element)
        {
            return Window.GetWindow(element) ?? Application.Current?.MainWindow;
        }

        /// <summary>
        /// PDF 首页转为图片：lanvoto.core 没有 PDF 渲染，返回 null（调用方显示加载失败图片）
        /// </summary>
        public static string GetPdftoImg(UserResourceModel model, ChapterImageIconType iconType)
        {
            return null;
        }
    }

    public static class FunctionHelper
    {
        /// <summary>
        /// 程序目录下的图片路径
        /// </summary>
        public static string GetApplicationImageResourcePath(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }

        /// <summary>
        /// 发出命令（以命令名为令牌经 MessageBus 发送参数）
        /// </summary>
        public static void Imp_ExcuteCommand(string command, object parameter)
        {
            MessageBus.Default.Send(parameter, command);
        }
    }

    public static class PictureHelper
    {
        /// <summary>
        /// 图标下载完成（参数为本地路径）
        /// </summary>
        public static Action<string> DownloadBookIconCompletedEvent { get; set; }

        /// <summary>
        /// 图标的本地路径；文件不存在时为加载失败图片
        /// </summary>
        public static string GetIconForImageElement(string localPath, string bookId, ChapterImageIconType iconType, int index, Action<string> completed)
        {
            return File.Exists(localPath) ? localPath : FunctionHelper.GetApplicationImageResourcePath(@"Images\Firstpage\imgload-fail.png");
        }
    }

    public static class FileHelper
    {
        /// <summary>
        /// 文件大小，文件不存在时为 0
        /// </summary>
        public static long GetFileSize(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }
    }

    public class SelectChapterModel
    {
        public string SkUrl { get; set; }
        public string CloudUrl { get; set; }
        public string CourseTea { get; set; }
    }

    /// <summary>
    /// 章节选择的条件
    /// </summary>
    public static class SelectChapterHelper
    {
        public static string StrTMK { get; set; }
        public static string SelectedXdId { get; set; }
        public static string StrUserPrimaryKey { get; set; }
        public static SelectChapterModel SelectChapterModel { get; } = new SelectChapterModel();
    }

    /// <summary>
    /// 教材的资源信息
    /// </summary>
    public class ChapterContentModel
    {
        public string CloudBookId { get; set; }
        public string CloudChapterId { get; set; }
        public long OrderId { get; set; }
        public string STMK { get; set; }
        public string Verify { get; set; }
    }

    public class ToolHelper
    {
        private readonly string mBookId;

        public ToolHelper(string bookId)
        {
            mBookId = bookId;
        }

        /// <summary>
        /// 教材的资源信息（本地库中没有该教材时为 null）
        /// </summary>
        public ChapterContentModel GetBookTypeInfo(string bookId)
        {
            TextbookModel book = new TextbooksDataAccess().GetTexbooksInfoByID(bookId ?? mBookId);
            if (book == null)
            {
                return null;
            }
            return new ChapterContentModel { CloudBookId = bookId, STMK = bookId };
        }

        /// <summary>
        /// 用户主键：学校ID_用户ID
        /// </summary>
        public static string GetUserPrimaryKey(ReaderUserInfo user)
        {
            if (user == null)
            {
                return "";
            }
            return string.IsNullOrEmpty(user.SchoolId) ? user.UserId : user.SchoolId + "_" + user.UserId;
        }
    }

    /// <summary>
    /// 教材和章节名称
    /// </summary>
    public class TbAndChptsName
    {
        public string TbName { get; set; }
        public string ChapterName { get; set; }
    }

    public static class UserResourceDataAccessExtensions
    {
        /// <summary>
        /// 教材名称（取该教材下第一条资源所记的名称）与章节名称
        /// </summary>
        public static TbAndChptsName GetUserResourceRelativeName(this UserResourceDataAccess access, string bookId, string chapterId, string sectionId)
        {
            var result = new TbAndChptsName { TbName = "", ChapterName = "" };
            foreach (UserResourceModel item in access.GetMyUserResources())
            {
                if (item.bookId == bookId && string.IsNullOrEmpty(result.TbName) && !string.IsNullOrEmpty(item.tbName))
                    result.TbName = item.tbName;
                if (!string.IsNullOrEmpty(chapterId) && item.chapterId == chapterId)
                    result.ChapterName = item.chapterName;
            }
            return result;
        }
    }
}
