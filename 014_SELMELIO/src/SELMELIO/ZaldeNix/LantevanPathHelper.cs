using SELMELIO.Enums;
using SELMELIO.OsInfo;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SELMELIO.ZaldeNix
{
    public class LantevanPathHelper
    {
        public static string GetDataDir()
        {
            return null;
        }

        public static string GetDataAesEncDir()
        {
            return null;
        }

        public static string GetDataCommonDir(string strDirName)
        {
            return null;
        }

        public static string GetDataFolderPath(string strDirName, string strBookID)
        {
            return null;
        }

        public static string GetDecryptDataFolderPath(string strDirName, string strBookID)
        {
            return null;
        }

        public static string GetAesEncPath(string strDirName, string strBookID)
        {
            return null;
        }

        public static string GetUserDataFolder()
        {
            return null;
        }

        public static string GetUserDataFolderLink()
        {
            return null;
        }

        public static string GetAnnotFolderPath(string strUserID, string strBookID)
        {
            return null;
        }

        public static string GetUserLessonFolder(string userId, string bookId, bool isOfficial)
        {
            return null;
        }

        public static string GetLantevanLessonFilePath(string userId, string bookId, string chapterId, bool isOfficial)
        {
            return null;
        }

        public static string GetLantevanCollectionFilePath(string userId, string bookId, string chapterId)
        {
            return null;
        }

        public static string GetLantevanCollectionFolder(string userId, string bookId, string chapterId)
        {
            return null;
        }

        public static string GetResUserFolder(string strUserID)
        {
            return null;
        }

        public static string GetUserPageAnswerFolder(string strUserID, string tbid)
        {
            return null;
        }

        public static string GetResUserAesEncFolder(string strUserID)
        {
            return null;
        }

        public static string GetJournalDataFolder()
        {
            return null;
        }

        public static string GetUserInfoFilePath()
        {
            return null;
        }

        public static string GetServerFilePath()
        {
            return null;
        }

        public static string GetUserDataFolderPath(string strUserID)
        {
            return null;
        }

        public static string GetDataPageAnswerFolder(string tbid)
        {
            return null;
        }

        public static string GetDataTempFolder()
        {
            return null;
        }

        public static string GetToolDir()
        {
            return null;
        }

        public static string GetAppToolPath(string applyId)
        {
            return null;
        }

        public static string GetToolDataPath(string applyId)
        {
            return null;
        }

        public static string GetToolImagePath()
        {
            return null;
        }

        public static string GetITReferenceTempFolder()
        {
            return null;
        }

        public static string GetNoteIndexFile()
        {
            return null;
        }

        public static string GetBooksSliderFolder()
        {
            return null;
        }

        public static string GetWirteIndexFile()
        {
            return null;
        }

        public static string GetTempFolderPath()
        {
            return null;
        }

        public static string GetCefCachePath()
        {
            return null;
        }

        public static string GetFlashSettingFolderPath()
        {
            return null;
        }

        public static string GetImagePath(string strFormat, bool bNQFlg, bool bLocalFlg = true)
        {
            return null;
        }

        public static string GetTxtImagePath(int nColor)
        {
            return null;
        }

        public static string GetRectangleImagePath()
        {
            return null;
        }

        public static string GetLoadingImagePath()
        {
            return null;
        }

        public static string GetNoteImagePath()
        {
            return null;
        }

        public static string GetPencilCursor()
        {
            return null;
        }

        public static string GetHighlightCursor()
        {
            return null;
        }

        public static string GetJudgeRightPath()
        {
            return null;
        }

        public static string GetJudgeErrorPath()
        {
            return null;
        }

        public static string GetAnswerRightPath()
        {
            return null;
        }

        public static string GetAnswerErrorPath()
        {
            return null;
        }

        public static string GetAnswerImage(string tbid, string strName)
        {
            return null;
        }

        public static string GetSelectImagePath()
        {
            return null;
        }

        public static string GetInputTopicLogoImage()
        {
            return null;
        }

        public static string GetJudgeTopicAnswerFile(string tag)
        {
            return null;
        }

        public static string GetClassRootFolder(string classId)
        {
            return null;
        }

        public static string GetClassUserPhotoFolder(string strGroupid)
        {
            return null;
        }

        public static string GetClassWhiteBoardImgFolder(string classId)
        {
            return null;
        }

        public static string GetClassStudentCaptureFolder(string classId)
        {
            return null;
        }

        public static string GetClassWhiteBoardWorkFolder(string classId)
        {
            return null;
        }

        public static string GetClassScreenCaptureFolder(string classId)
        {
            return null;
        }

        public static string GetClassExaminationFolder(string classId)
        {
            return null;
        }

        public static string GetClassUserPhotoDefaultPath()
        {
            return null;
        }

        public static string GetffmpegPath()
        {
            return null;
        }

        public static string GetVlcCacheGenPath()
        {
            return null;
        }

        public static string GetVlcPluginPath()
        {
            return null;
        }

        public static string GetFoxitAxFilePath()
        {
            return null;
        }

        public static string GetFoxitRegPath()
        {
            return null;
        }

        public static string GetH5PlayerPath()
        {
            return null;
        }

        public static string GetTrackerFolder()
        {
            return null;
        }

        public static string GetTempJsonFolder()
        {
            return null;
        }

        public static string GetTempImageFolder()
        {
            return null;
        }

        public static string GetJournalVersionJson()
        {
            return null;
        }

        public static string GetFDFTempName(string bookid)
        {
            return null;
        }

        public static string GetFDFName(string bookid)
        {
            return null;
        }

        public static string GetExcelIndexFile()
        {
            return null;
        }

        public static string GetPDFIndexFile()
        {
            return null;
        }

        public static string GetWordIndexFile()
        {
            return null;
        }

        public static string GetPPTIndexFile()
        {
            return null;
        }

        public static string GetDoucmentH5Dir()
        {
            return null;
        }

        public static string CourseExportDir()
        {
            return null;
        }
    }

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
