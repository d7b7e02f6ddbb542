/*
 * Builds file and folder paths for the application from three roots: the local database's data
 * folder (read from SQLiteHelper.DataDirectory on each access), the running program's base
 * directory, and the per-user application-data folder. Each LantevanPathHelper method only
 * combines or concatenates strings, so nothing is created, checked for existence or cached, and
 * callers must create any folder before writing to it. Many getters build on one another:
 * user-scoped paths go through GetUserDataFolderPath, class paths go through GetClassRootFolder,
 * and temp paths go through GetTempFolderPath. Changing one of those shared segments therefore
 * moves every path nested beneath it. SdkConstants supplies the lesson and collection file
 * extensions these getters append, along with shared static settings.
 */
using SELMELIO.Enums;
using SELMELIO.OsInfo;
using System;
using System.Collections.Generic;
using System.IO;
using SELMELIO.LocalDB;
using System.Windows;

namespace SELMELIO.ZaldeNix
{
    /// <summary>
    /// Static path builder with no state of its own. Because Path.Combine is used throughout, a
    /// null argument throws ArgumentNullException, an empty segment is skipped, and a rooted later
    /// segment discards everything before it.
    /// </summary>
    public class LantevanPathHelper
    {
        /// <summary>用户数据：本地数据库的文件夹(默认为%APPDATA%\SELMELIO)</summary>
        private static string DataRoot => SQLiteHelper.DataDirectory;
        /// <summary>随程序发布的内容：程序文件夹及其Images、Html文件夹</summary>
        private static string AppDir => AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Like DataRoot and AppDir, these are recomputed on every access, so they follow the
        /// current base directory rather than a value captured at startup.
        /// </summary>
        private static string ImageDir => Path.Combine(AppDir, "Images");
        private static string HtmlDir => Path.Combine(AppDir, "Html");

        /// <summary>
        /// Shared book data lives under DataRoot\Data, and the dir/book getters below mirror that
        /// layout in the sibling DecryptData and AesData trees.
        /// </summary>
        public static string GetDataDir()
        {
            return Path.Combine(DataRoot, "Data");
        }

        public static string GetDataAesEncDir()
        {
            return Path.Combine(DataRoot, "AesData");
        }

        public static string GetDataCommonDir(string strDirName)
        {
            return Path.Combine(GetDataDir(), strDirName);
        }

        /// <summary>
        /// The result is DataRoot\Data\{dir}\{book}; with an empty book ID, Path.Combine drops that
        /// segment and the result is the dir folder itself.
        /// </summary>
        public static string GetDataFolderPath(string strDirName, string strBookID)
        {
            return Path.Combine(GetDataDir(), strDirName, strBookID);
        }

        /// <summary>
        /// Parallel to GetDataFolderPath but rooted at DataRoot\DecryptData, so plain and decrypted
        /// copies of the same dir/book pair never share a folder.
        /// </summary>
        public static string GetDecryptDataFolderPath(string strDirName, string strBookID)
        {
            return Path.Combine(DataRoot, "DecryptData", strDirName, strBookID);
        }

        /// <summary>
        /// Third parallel tree, DataRoot\AesData\{dir}\{book}, reached through GetDataAesEncDir so
        /// both change together.
        /// </summary>
        public static string GetAesEncPath(string strDirName, string strBookID)
        {
            return Path.Combine(GetDataAesEncDir(), strDirName, strBookID);
        }

        public static string GetUserDataFolder()
        {
            return Path.Combine(DataRoot, "UserData");
        }

        /// <summary>
        /// Rooted at the program folder rather than DataRoot, so it points to a different location
        /// from GetUserDataFolder even though both end in UserData.
        /// </summary>
        public static string GetUserDataFolderLink()
        {
            return Path.Combine(AppDir, "link", "UserData");
        }

        /// <summary>
        /// Per-user, per-book annotation folder: DataRoot\UserData\{user}\Annot\{book}.
        /// </summary>
        public static string GetAnnotFolderPath(string strUserID, string strBookID)
        {
            return Path.Combine(GetUserDataFolderPath(strUserID), "Annot", strBookID);
        }

        public static string GetUserLessonFolder(string userId, string bookId, bool isOfficial)
        {
            return Path.Combine(GetUserDataFolderPath(userId), isOfficial ? "Lesson" : "LessonDraft", bookId);
        }

        public static string GetLantevanLessonFilePath(string userId, string bookId, string chapterId, bool isOfficial)
        {
            return Path.Combine(GetUserLessonFolder(userId, bookId, isOfficial), chapterId + SdkConstants.LANTEVAN_COURSEWARE_EXT);
        }

        public static string GetLantevanCollectionFilePath(string userId, string bookId, string chapterId)
        {
            return Path.Combine(GetLantevanCollectionFolder(userId, bookId, chapterId), chapterId + SdkConstants.LANTEVAN_COLLECTION_EXT);
        }

        public static string GetLantevanCollectionFolder(string userId, string bookId, string chapterId)
        {
            return Path.Combine(GetUserDataFolderPath(userId), "Collection", bookId, chapterId);
        }

        public static string GetResUserFolder(string strUserID)
        {
            return Path.Combine(GetUserDataFolderPath(strUserID), "Res");
        }

        /// <summary>
        /// User-scoped page answers, as opposed to the shared Data\PageAnswer folder returned by
        /// GetDataPageAnswerFolder.
        /// </summary>
        public static string GetUserPageAnswerFolder(string strUserID, string tbid)
        {
            return Path.Combine(GetUserDataFolderPath(strUserID), "PageAnswer", tbid);
        }

        /// <summary>
        /// Encrypted per-user resources sit under AesData\UserRes\{user}, outside the user's own
        /// UserData folder returned by GetResUserFolder.
        /// </summary>
        public static string GetResUserAesEncFolder(string strUserID)
        {
            return Path.Combine(GetDataAesEncDir(), "UserRes", strUserID);
        }

        public static string GetJournalDataFolder()
        {
            return Path.Combine(DataRoot, "Journal");
        }

        public static string GetUserInfoFilePath()
        {
            return Path.Combine(DataRoot, "user.json");
        }

        public static string GetServerFilePath()
        {
            return Path.Combine(DataRoot, "server.json");
        }

        /// <summary>
        /// Hub for all user-scoped paths. An empty user ID is skipped by Path.Combine, so it yields
        /// DataRoot\UserData itself and would mix that user's data with the folder root.
        /// </summary>
        public static string GetUserDataFolderPath(string strUserID)
        {
            return Path.Combine(GetUserDataFolder(), strUserID);
        }

        public static string GetDataPageAnswerFolder(string tbid)
        {
            return Path.Combine(GetDataDir(), "PageAnswer", tbid);
        }

        /// <summary>
        /// Gives DataRoot\Data\Temp, which is a different folder from GetTempFolderPath
        /// (DataRoot\Temp).
        /// </summary>
        public static string GetDataTempFolder()
        {
            return Path.Combine(GetDataDir(), "Temp");
        }

        public static string GetToolDir()
        {
            return Path.Combine(AppDir, "Tools");
        }

        /// <summary>
        /// Tool binaries live under the program folder, while GetToolDataPath keeps the same
        /// applyId's data under DataRoot\ToolData.
        /// </summary>
        public static string GetAppToolPath(string applyId)
        {
            return Path.Combine(GetToolDir(), applyId);
        }

        public static string GetToolDataPath(string applyId)
        {
            return Path.Combine(DataRoot, "ToolData", applyId);
        }

        public static string GetToolImagePath()
        {
            return Path.Combine(GetToolDir(), "Images");
        }

        /// <summary>
        /// Nested in the DataRoot\Temp tree, not in Data\Temp.
        /// </summary>
        public static string GetITReferenceTempFolder()
        {
            return Path.Combine(GetTempFolderPath(), "ITReference");
        }

        public static string GetNoteIndexFile()
        {
            return Path.Combine(HtmlDir, "note", "index.html");
        }

        public static string GetBooksSliderFolder()
        {
            return Path.Combine(DataRoot, "BooksSlider");
        }

        /// <summary>
        /// Returns the bundled page Html\write\index.html next to the program.
        /// </summary>
        public static string GetWirteIndexFile()
        {
            return Path.Combine(HtmlDir, "write", "index.html");
        }

        public static string GetTempFolderPath()
        {
            return Path.Combine(DataRoot, "Temp");
        }

        public static string GetCefCachePath()
        {
            return Path.Combine(DataRoot, "CefCache");
        }

        /// <summary>
        /// Built from the system's per-user roaming application-data folder, independent of
        /// DataRoot and the program folder.
        /// </summary>
        public static string GetFlashSettingFolderPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Macromedia", "Flash Player", "#Security", "FlashPlayerTrust");
        }

        /// <summary>
        /// The file name is built as an optional cloud_ prefix, the format without leading dots in
        /// lower case, and an optional _nq suffix. For example, ".PDF" with bNQFlg true and
        /// bLocalFlg false gives Images\FileType\cloud_pdf_nq.png. A null format becomes "", giving
        /// .png or cloud_.png.
        /// </summary>
        public static string GetImagePath(string strFormat, bool bNQFlg, bool bLocalFlg = true)
        {
            return Path.Combine(ImageDir, "FileType", (bLocalFlg ? "" : "cloud_") + (strFormat ?? "").TrimStart('.').ToLowerInvariant() + (bNQFlg ? "_nq" : "") + ".png");
        }

        /// <summary>
        /// 按命名参数取图标路径：非本地资源或不显示提示（屏幕截取）时同 bLocalFlg 为 false
        /// </summary>
        public static string GetImagePath(string strFormat, bool bNQFlg = false, bool isShowTooltip = true, bool localResourcePath = true)
        {
            // Maps to the first overload with bLocalFlg true only when both isShowTooltip and
            // localResourcePath are true. For example, ("docx", false, false, true) gives
            // cloud_docx.png. A call with only a format binds here and gives the local, non-_nq
            // icon, while three positional arguments bind to the first overload.
            return GetImagePath(strFormat, bNQFlg, isShowTooltip && localResourcePath);
        }

        /// <summary>
        /// The number is written in decimal into the name. For example, 3 gives Images\txt_3.png
        /// and -1 gives txt_-1.png.
        /// </summary>
        public static string GetTxtImagePath(int nColor)
        {
            return Path.Combine(ImageDir, "txt_" + nColor + ".png");
        }

        public static string GetRectangleImagePath()
        {
            return Path.Combine(ImageDir, "rectangle.png");
        }

        public static string GetLoadingImagePath()
        {
            return Path.Combine(ImageDir, "loading.gif");
        }

        public static string GetNoteImagePath()
        {
            return Path.Combine(ImageDir, "note.png");
        }

        public static string GetPencilCursor()
        {
            return Path.Combine(ImageDir, "Cursors", "pencil.cur");
        }

        public static string GetHighlightCursor()
        {
            return Path.Combine(ImageDir, "Cursors", "highlight.cur");
        }

        public static string GetJudgeRightPath()
        {
            return Path.Combine(ImageDir, "judge_right.png");
        }

        public static string GetJudgeErrorPath()
        {
            return Path.Combine(ImageDir, "judge_error.png");
        }

        public static string GetAnswerRightPath()
        {
            return Path.Combine(ImageDir, "answer_right.png");
        }

        public static string GetAnswerErrorPath()
        {
            return Path.Combine(ImageDir, "answer_error.png");
        }

        /// <summary>
        /// Reads from the shared Data\PageAnswer\{tbid} folder, not the per-user one.
        /// </summary>
        public static string GetAnswerImage(string tbid, string strName)
        {
            return Path.Combine(GetDataPageAnswerFolder(tbid), strName);
        }

        public static string GetSelectImagePath()
        {
            return Path.Combine(ImageDir, "select.png");
        }

        public static string GetInputTopicLogoImage()
        {
            return Path.Combine(ImageDir, "input_topic.png");
        }

        /// <summary>
        /// The tag is inserted unchanged. For example, "abc" gives DataRoot\Temp\judge_abc.json, so
        /// equal tags share one file.
        /// </summary>
        public static string GetJudgeTopicAnswerFile(string tag)
        {
            return Path.Combine(GetTempFolderPath(), "judge_" + tag + ".json");
        }

        /// <summary>
        /// Every class subfolder below hangs off DataRoot\Class\{classId}. An empty classId
        /// collapses to the Class folder itself.
        /// </summary>
        public static string GetClassRootFolder(string classId)
        {
            return Path.Combine(DataRoot, "Class", classId);
        }

        /// <summary>
        /// The group ID is used as the class ID, so this gives DataRoot\Class\{id}\UserPhoto.
        /// </summary>
        public static string GetClassUserPhotoFolder(string strGroupid)
        {
            return Path.Combine(GetClassRootFolder(strGroupid), "UserPhoto");
        }

        public static string GetClassWhiteBoardImgFolder(string classId)
        {
            return Path.Combine(GetClassRootFolder(classId), "WhiteBoardImg");
        }

        public static string GetClassStudentCaptureFolder(string classId)
        {
            return Path.Combine(GetClassRootFolder(classId), "StudentCapture");
        }

        public static string GetClassWhiteBoardWorkFolder(string classId)
        {
            return Path.Combine(GetClassRootFolder(classId), "WhiteBoardWork");
        }

        public static string GetClassScreenCaptureFolder(string classId)
        {
            return Path.Combine(GetClassRootFolder(classId), "ScreenCapture");
        }

        public static string GetClassExaminationFolder(string classId)
        {
            return Path.Combine(GetClassRootFolder(classId), "Examination");
        }

        /// <summary>
        /// Read from the bundled Images folder, not from any class folder.
        /// </summary>
        public static string GetClassUserPhotoDefaultPath()
        {
            return Path.Combine(ImageDir, "user_default.png");
        }

        /// <summary>
        /// Bundled external tools are resolved under the program's ThirdLib folder, never DataRoot.
        /// </summary>
        public static string GetffmpegPath()
        {
            return Path.Combine(AppDir, "ThirdLib", "ffmpeg", "ffmpeg.exe");
        }

        public static string GetVlcCacheGenPath()
        {
            return Path.Combine(AppDir, "ThirdLib", "vlc", "vlc-cache-gen.exe");
        }

        public static string GetVlcPluginPath()
        {
            return Path.Combine(AppDir, "ThirdLib", "vlc", "plugins");
        }

        public static string GetFoxitAxFilePath()
        {
            return Path.Combine(AppDir, "ThirdLib", "Foxit", "FoxitPDFSDK.ocx");
        }

        public static string GetFoxitRegPath()
        {
            return Path.Combine(AppDir, "ThirdLib", "Foxit", "reg.bat");
        }

        public static string GetH5PlayerPath()
        {
            return Path.Combine(HtmlDir, "h5player", "index.html");
        }

        public static string GetTrackerFolder()
        {
            return Path.Combine(DataRoot, "Tracker");
        }

        /// <summary>
        /// Both temp subfolders sit under DataRoot\Temp.
        /// </summary>
        public static string GetTempJsonFolder()
        {
            return Path.Combine(GetTempFolderPath(), "Json");
        }

        public static string GetTempImageFolder()
        {
            return Path.Combine(GetTempFolderPath(), "Image");
        }

        public static string GetJournalVersionJson()
        {
            return Path.Combine(GetJournalDataFolder(), "version.json");
        }

        /// <summary>
        /// Returns a bare file name with no folder. For example, "b1" gives b1_temp.fdf, and
        /// GetFDFName gives b1.fdf for the same book.
        /// </summary>
        public static string GetFDFTempName(string bookid)
        {
            return bookid + "_temp.fdf";
        }

        public static string GetFDFName(string bookid)
        {
            return bookid + ".fdf";
        }

        public static string GetExcelIndexFile()
        {
            return Path.Combine(HtmlDir, "excel", "index.html");
        }

        public static string GetPDFIndexFile()
        {
            return Path.Combine(HtmlDir, "pdf", "index.html");
        }

        public static string GetWordIndexFile()
        {
            return Path.Combine(HtmlDir, "word", "index.html");
        }

        public static string GetPPTIndexFile()
        {
            return Path.Combine(HtmlDir, "ppt", "index.html");
        }

        public static string GetDoucmentH5Dir()
        {
            return Path.Combine(HtmlDir, "document");
        }

        public static string CourseExportDir()
        {
            return Path.Combine(DataRoot, "CourseExport");
        }
    }

    /// <summary>
    /// Static settings shared across the program. The path helper reads only the two extension
    /// constants below.
    /// </summary>
    public class SdkConstants
    {
        public static bool IsUseReUserName;
        public static readonly string DATE_TIME_FORMATE;
        public static readonly string DATE_TIME_FORMATE1;
        public static readonly string DATE_TIME_FORMATE2;
        public static readonly int DATE_TIME_TAMP;
        public static string SELMELIO_PRODUCT_NAME_TEACHER;
        public static string SELMELIO_PRODUCT_RUIYI_NAME_TEACHER;
        public static string RUIYI_TITLE_NAME;
        public static string SdkDirectory;
        public static string SdkOcxDirectory;
        public static string SdkFfmpegDirectory;
        public static string SdkDataBaseDirectory;
        public static string SdkUserDataDirectory;
        public static string SdkTool7DataDirectory;
        public static string SdkThirdlibDirectory;
        public static string SdkVlcDirectory;
        public static string SdkCefDirectory;
        public static string SdkPaDirectory;
        public static string SdkJsonCacheDataDirectory;
        public static string SdkDecryptDataDirectory;
        public static string DATABASE_PASSWORD;
        public static string DB_NAME;
        public static string USER_DATA;
        public static readonly string SELMELIO_BACKUP_SUFFIX;
        public static readonly string ThirdLibBase;
        public static readonly string ThirdLib_Vlc;
        public static readonly string ThirdLib_ffmpeg;
        public static readonly string PDF_SUFFIX;
        public static readonly string H5_PACKAGE_SUFFIX;
        public static readonly string FILE_NAME_SPLITE;
        public static readonly string RJ_CLOUD_RES_TYPE;
        public static readonly string WJ_RES_TYPE;
        public static readonly string GGB_APP_ID;
        public static readonly string CHINESE_CARD_APP_ID;
        public static readonly string INTERACTIVE_APP_ID;
        public static readonly string VOICE_APP_ID;
        public static readonly string TOKEN_KEY;
        public static readonly string MESSAGEBUS_TOKEN_MYTEXTBOOK;
        public static readonly string MESSAGEBUS_TOKEN_BOOKCENTER;
        public static readonly string MESSAGEBUS_TOKEN_MYJOURNAL;
        public static readonly string MESSAGEBUS_TOKEN_JOURNALCENTER;
        public static readonly string MESSAGEBUS_TOKEN_INNERBOOK;
        public static readonly string SELMELIO_PRODUCT_NAME_NEW_EDIT_RES;
        public static readonly string SELMELIO_PRODUCT_NAME_School_Select;
        public static ProjectBranchEnum PROJECT_BRANCH_TYPE;
        public static readonly string MESSAGEBUS_TOKEN_BOOK_DOWNLOAD_FINISH;
        public static readonly string MESSAGEBUS_TOKEN_JOURNAL_DOWNLOAD_FINISH;
        public static readonly string MESSAGEBUS_TOKEN_BOOK_CENTER_STATE;
        public static string VOICE_TEST_SERVER_PATH;
        public static readonly string MESSAGEBUS_TOKEN_APPCENTER;
        public static string VOICE_TEST_KEY;
        private static bool isUseJuniorStyle;
        private static bool isUseCloudDownload;
        private static bool isAutoActiveTextbook;
        public static List<string> ShowBookLst;
        public static readonly string WJ_RES_DATA_URL;
        public static EventHandler WhenTokenInvalidHandler;
        private static bool isTokenInvalid;
        public static readonly string MESSAGEBUS_TOKEN_APPLY_CENTER;
        /// <summary>
        /// Appended to chapter IDs by GetLantevanLessonFilePath and GetLantevanCollectionFilePath.
        /// Changing either constant changes where existing files are looked up.
        /// </summary>
        public const string LANTEVAN_COURSEWARE_EXT = ".xc";
        public const string LANTEVAN_COLLECTION_EXT = ".cc";
        public static string YZ_SERVER_PORT;
        public static string LANTEVAN_RES_TITLE;

        public static long ConvertDateTimeToInt(DateTime time)
        {
            return 0L;
        }

        public static bool IsUseJuniorStyle
        {
            get { return true; }
            set { }
        }

        public static bool IsUseCloudDownload
        {
            get { return true; }
            set { }
        }

        public static bool IsAutoActiveTextbook
        {
            get { return true; }
            set { }
        }

        public static bool IsTokenInvalid
        {
            get { return true; }
            set { }
        }
    }
}
