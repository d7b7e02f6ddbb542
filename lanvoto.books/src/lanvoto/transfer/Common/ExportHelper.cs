/*
 * Measures a textbook's packed size before transfer and packs a downloaded textbook into a .tb
 * package under a chosen destination. A single shared instance is reached through Instance.
 * ExportBook resets the per-run fields (export operator, working folder and pack helper) on each
 * call, so GetBookFiles and GetAllExportFiles read whatever the latest ExportBook run set.
 * ExportBook gathers numbered file groups (common files, other book files, sub-resources and
 * freshly exported book data), counts them as the progress total, and hands the dictionary to
 * PackHelper. GetBookSize separately sums per-chapter sizes with two TransferDataPackOper readers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.DataAnalytics.DataAccess;
using SELMELIO.DataAnalytics.DataAccess.Entities;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.Utilities;
using System.IO;
using System.Xml;
using SELMELIO.HttpProxy;
using lanvoto.models;
using SELMELIO.SelvaRa.BookParameter;
using SELMELIO.Enums;

namespace lanvoto.transfer.Common
{
    /// <summary>
    /// 导入导出的助手
    /// </summary>
    public partial class ExportHelper
    {
        /// <summary>
        /// 压缩打包的助手
        /// </summary>
        private PackHelper mPackHelper;

        /// <summary>
        /// 导出课本的额外信息，比如导出的课程类型
        /// 显示名称
        /// </summary>
        private ExportTbFiles mExportOper;

        /// <summary>
        /// ZIP文件路径
        /// </summary>
        private string mZipFileTempPath;

        /// <summary>
        /// 导出课本的扩展名
        /// </summary>
        private readonly string tbPackExt = ".tb";

        /// <summary>
        /// 课本导出的临时路径
        /// </summary>
        private string mExportTbTempPath;

        /// <summary>
        /// 导出课本实例
        /// </summary>
        private static readonly ExportHelper exportHelper = new ExportHelper();

        /// <summary>
        /// 导出课本实例
        /// </summary>
        public static ExportHelper Instance
        {
            // Returns the instance built by the static initializer. Every caller shares its
            // per-run fields, so ExportBook calls need to run one at a time for those fields to
            // stay consistent.
            get
            {
                // The same object is returned on every call, so callbacks set through it stay in
                // place for later exports.
                return exportHelper;
            }
        }

        #region 回调方法

        /// <summary>
        /// 设置进度条的回调方法
        /// </summary>
        private SetProcess setProcessCallback;

        /// <summary>
        /// 设置导入导出过程的设置进度条的回调方法
        /// </summary>
        public SetProcess SetProcessCallback
        {
            // ExportBook invokes this with the book id and a whole-number percentage. It sends 0
            // once the file lists are counted, then the values derived from the pack helper's
            // progress.
            get { return setProcessCallback; }
            // May be left null; each call site checks for null before invoking it.
            set { setProcessCallback = value; }
        }

        /// <summary>
        /// 取消导出课本的回调方法
        /// </summary>
        private CancelExportBook cancelExportBookCallBack;

        /// <summary>
        /// 取消导出课本的回调方法
        /// </summary>
        public CancelExportBook CancelExportBookCallBack
        {
            // Stored for the caller to supply; ExportBook itself asks IsCancelExportBook whether
            // to stop.
            get { return cancelExportBookCallBack; }
            set { cancelExportBookCallBack = value; }
        }

        #endregion

        /// <summary>
        /// 获取某册教材的大小
        /// </summary>
        /// <param name="tbMdl">教材模型</param>
        /// <returns>某册教材的大小</returns>
        public long GetBookSize(TransferTextbookModel tbMdl)
        {
            // Logs TextbookModel.TextbookId when both are present, otherwise falls back to
            // tbMdl.ID.
            LogHandler.WriteLog("GetBookSize", "bookId:{0}", tbMdl.TextbookModel?.TextbookId ?? tbMdl.ID);

            // Running total in bytes. Because the catch below only logs, an exception leaves
            // whatever was reached so far as the result.
            long bookSize = 0;
            // Two pack readers. The first is prepared with parallel text included and measures
            // books with IsUseFreeResource; the second, prepared without parallel text, measures
            // the rest. Both are closed in finally.
            SELMELIO.DataAnalytics.DataAccess.TransferDataPackOper packOptOld = new SELMELIO.DataAnalytics.DataAccess.TransferDataPackOper();
            SELMELIO.DataAnalytics.DataAccess.TransferDataPackOper packOptNew = new SELMELIO.DataAnalytics.DataAccess.TransferDataPackOper();
            try
            {
                // Each reader is given its parameter info through GetBookPackInfo before the
                // chapter loop queries it.
                DataParaInfo infoOld = BookParameterInspector.InitParameterInfoForLocalToNetwork(tbMdl, hasNoParallelText: false);
                packOptOld.GetBookPackInfo(infoOld);

                // Same book model, differing only in hasNoParallelText, so the two readers can
                // report different sizes for one chapter.
                DataParaInfo infoNew = BookParameterInspector.InitParameterInfoForLocalToNetwork(tbMdl, hasNoParallelText: true);
                packOptNew.GetBookPackInfo(infoNew);

                if (tbMdl.ChapterModelList != null)
                {
                    TransferChapterModel chapter;
                    // An entry counts when it is dynamically loaded and its chapter is checked, or
                    // when it carries a ChapterCheck. In both cases the size is taken from
                    // item.ChapterModel; any other entry is skipped.
                    foreach (ChaptersModel item in tbMdl.ChapterModelList)
                    {
                        //是否已动态加载
                        if (item.IsDynLoaded == LoadState.Loaded &&
                            item.ChapterModel != null &&
                            item.ChapterModel.IsChecked == true)
                        {
                            chapter = item.ChapterModel;
                        }
                        else if (item.ChapterCheck != null &&
                                item.ChapterModel != null)
                        {
                            chapter = item.ChapterModel;
                        }
                        else
                        {
                            continue;
                        }

                        // Only chapters accepted by IsExpectChapterTitle add to the total.
                        if (IsExpectChapterTitle(chapter))
                        {
                            long chapterZipSize;
                            // Free-resource books are measured by the old reader with its
                            // parameter info, other books by the new reader alone.
                            if (tbMdl.IsUseFreeResource)
                            {
                                chapterZipSize = packOptOld.GetFileInfoList(item.ChapterModel, infoOld);
                            }
                            else
                            {
                                chapterZipSize = packOptNew.GetFileInfoList(item.ChapterModel);
                            }

                            // Applies only to entries chosen through the ChapterCheck branch,
                            // since the first branch needs Loaded and checked. Multiplying before
                            // dividing limits integer loss: 9000 bytes with FileCount 2 and three
                            // children gives 9000 * 2 / 3 = 6000. With no children the share is 1,
                            // giving 18000.
                            if (item.IsDynLoaded == LoadState.Unload &&
                                item.ChapterModel != null &&
                                item.ChapterModel.IsChecked == false &&
                                (item.ChapterModel.IsBase64 == "1" || item.ChapterModel.NoZip == "1") &&
                                IsExpectChapterTitle(item.ChapterModel))
                            {
                                long share = (item.ChildrenChaptersList == null || item.ChildrenChaptersList.Count <= 0) ? 1 : (long)item.ChildrenChaptersList.Count;
                                chapterZipSize = chapterZipSize * item.FileCount / share;
                            }

                            // Each counted chapter is added once per entry, so an entry listed
                            // twice is counted twice.
                            bookSize += chapterZipSize;
                        }
                    }
                }
                ///用于备份的接口

                if (tbMdl.NdBackup != null)
                {
                    // Backup fallback: only when NdBackup is set and there is no chapter entry
                    // list is the flat Chapters list summed instead.
                    if (tbMdl.ChapterModelList == null || tbMdl.ChapterModelList.Count <= 0)
                    {
                        if (tbMdl.Chapters != null && tbMdl.Chapters.Count > 0)
                        {
                            if (tbMdl.Chapters.Count > 0)
                            {

                                // Counts chapters flagged IsExportChapter, with the same reader
                                // choice as the main loop but without title filtering or scaling.
                                foreach (TransferChapterModel chapter in tbMdl.Chapters)
                                {
                                    if (chapter.IsExportChapter)
                                    {
                                        long chapterZipSize;
                                        if (tbMdl.IsUseFreeResource)
                                        {
                                            chapterZipSize = packOptOld.GetFileInfoList(chapter, infoOld);
                                        }
                                        else
                                        {
                                            chapterZipSize = packOptNew.GetFileInfoList(chapter);
                                        }

                                        bookSize += chapterZipSize;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, and the partial total is still returned.
                LogHandler.WriteExceptionLog("GetBookSize", ex.Message);
            }
            finally
            {
                // Both memory packs are closed whether measuring succeeded or not.
                packOptOld.CloseMemoryPack();
                packOptNew.CloseMemoryPack();
            }

            // Integer division, so 1,500,000 bytes is logged as 1464 KB.
            LogHandler.WriteLog("GetBookSize", "bookSize:{0} KB", bookSize / 1024);

            // The value is in bytes, not KB.
            return bookSize;
        }

        /// <summary>
        /// 导出课本
        /// </summary>
        /// <param name="bookModel">课本模型</param>
        /// <param name="destPath">课本导出的目的路径</param>
        /// <returns></returns>
        public bool ExportBook(TextbookModel bookModel, string destPath)
        {
            LogHandler.WriteLog("ExportBook", "bookId:{0} destPath:{1} StartTime{2}", bookModel.TextbookId, destPath, SystemHelper.CurTime);

            try
            {
                // Clears a cancel flag left from an earlier run, then publishes the model so
                // GetCommonFiles and DeleteExportFiles can read its TextbookId.
                BaseBookHelperRepository.Instance.IsCancelOnlineExportBook = false;
                BaseBookHelperRepository.Instance.TextbookModel = bookModel;

                string bookId = bookModel.TextbookId;

                //导出的文件处理
                mExportOper = new ExportTbFiles();

                // Named from the book id and the default suffix under the shared book temp folder;
                // set on each run but not read in this method.
                mZipFileTempPath = Path.Combine(SELMELIO.IO.Constants.Default.BookTempFolder, bookId + Constants.Default.Suffix);

                // Per-book working folder inside destPath. GetBookFiles writes exported data here,
                // and the finally block deletes it.
                mExportTbTempPath = Path.Combine(destPath, bookId);

                //包为 destPath\{bookId}.tb, 压缩的进度即导出的进度
                Directory.CreateDirectory(mExportTbTempPath);
                // The pack helper is rooted at the working folder, so packing reads from and
                // writes relative to it.
                mPackHelper = new PackHelper(mExportTbTempPath);
                // Turns index of count into a percentage with integer division: file 25 of 200
                // reports 25 * 100 / 200 = 12.
                mPackHelper.ZipProgressEvent += (index, count) => setProcessCallback?.Invoke(bookId, index * 100 / count);

                // Maps group number to file list. Groups are added in order 0 to 3, and some lists
                // may be null.
                Dictionary<int, List<string>> filesToZip = new Dictionary<int, List<string>>();

                // Finds the book's entry in the book status XML by its TextbookId attribute; the
                // same node supplies IsBackup.
                XmlNode xmlNode = XmlDataHelper.Instance.GetNodeByAttribute(
                        XmlDataHelper.Instance.OpenXmlDocument(XmlDataHelper.Instance.BookStatus_Path),
                        "TextbookId", bookId);
                if (xmlNode == null)
                {
                    //没有下载完成的教材不能导出
                    LogHandler.WriteLog("ExportBook", "bookId:{0} is not downloaded", bookId);
                    return false;
                }
                // Expects the status node to carry an IsBackup attribute.
                bool isBackup = SystemHelper.GetBoolValue(xmlNode.Attributes["IsBackup"].Value);

                // A backup-only book is collected only when the device is online. Offline,
                // filesToZip stays empty, ZipFileCount and the zero progress call are skipped, and
                // packing still runs with the empty dictionary.
                if (!isBackup || SystemHighPara.HasInternet)
                {
                    #region 获取导出的进度条数值

                    filesToZip.Add(0, GetCommonFiles());
                    filesToZip.Add(1, GetBookThump(bookId));

                    // Without a prepared sub-resource list, the chapter sub-resources are gathered
                    // into a new list. If the export was already cancelled, group 2 is left out
                    // and the cancel check below returns false.
                    if (DownloadTextbookHelper.Instance.DownLoadInfo.LstSubResources == null)
                    {
                        List<string> lstFiles = new List<string>();

                        if (!IsCancelExportBook(bookId))
                        {
                            // The helper fills lstFiles in place, using the book's VersionId.
                            DownloadTextbookHelper.Instance.GetChpaterSubResForExport(bookId, bookModel.VersionId, lstFiles);

                            filesToZip.Add(2, lstFiles);
                        }
                    }
                    else
                    {
                        // With a prepared list, group 2 holds only the interactive tool paths, and
                        // is null when the book has none.
                        filesToZip.Add(2, GetEmbeddedResources(bookId));
                    }

                    //教材的数据 (教材状态、教材、目录、资源的 json), 导入时读回
                    filesToZip.Add(3, GetBookFiles(bookId));

                    // Progress denominator: groups of 5, 3, null and 10 files count as 18.
                    BaseBookHelperRepository.Instance.ZipFileCount =
                        filesToZip.Values.Sum(files => files == null ? 0 : files.Count);

                    // Starts the caller's progress bar at zero before packing begins.
                    if (setProcessCallback != null)
                    {
                        setProcessCallback(bookId, 0);
                    }

                    #endregion
                }

                // Checked again after collection, so a cancel during the listing steps stops the
                // export before packing.
                if (IsCancelExportBook(bookId))
                {
                    LogHandler.WriteLog("ExportBook", "bookId:{0} cancelled", bookId);
                    return false;
                }

                //打包所有的文件
                mPackHelper.SendPackFiles(filesToZip, tbPackExt);

                LogHandler.WriteLog("ExportBook", "EndTime{0}", SystemHelper.CurTime);

                // Success means packing returned without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to return false.
                LogHandler.WriteExceptionLog("ExportTextBook", ex.Message);
            }
            finally
            {
                // After a download error, unless isJGException is set, the generated files named
                // by GetAllExportFiles are deleted.
                if (DownloadTextbookHelper.Instance.isDownloadErr
                    && !DownloadTextbookHelper.Instance.isJGException)
                {
                    DeleteExportFiles();
                }

                // The working folder is removed after every run that created it, including
                // successful runs and the not-downloaded early return.
                if (Directory.Exists(mExportTbTempPath))
                {
                    FileHelper.FullDeleteFolder(mExportTbTempPath);
                }
            }

            return false;
        }

        /// <summary>
        /// 把单册的课文信息写到临时文件夹
        /// </summary>
        /// <param name="bookId">教材id</param>
        /// <param name="filesPath">目的路径</param>
        /// <returns>是否成功</returns>
        private bool ExportBookFilesInfo(string bookId, string filesPath)
        {
            LogHandler.WriteLog("ExportBookFilesInfo", "bookId:{0} destPath:{1}", bookId, filesPath);

            // Delegates to the download helper with the book id and target folder, and passes its
            // result straight back.
            bool isSuccess = DownloadTextbookHelper.Instance.ExportBookByDesPath(bookId, filesPath);

            return isSuccess;
        }

        /// <summary>
        /// 覆盖已经存在的课本资源
        /// </summary>
        /// <param name="bookId">教材id</param>
        /// <param name="destPath">目的路径</param>
        /// <returns>是否所有的课本资源已经存在</returns>
        private bool ExportBookFiles(string bookId, string destPath, bool isOverWrite = false)
        {
            LogHandler.WriteLog("ExportBookFiles", "bookId:{0} destPath:{1}", bookId, destPath);

            bool isSuccess = false;
            // Without a prepared sub-resource list nothing is exported and false is returned.
            // Otherwise the list, destPath and isOverWrite are passed to the helper.
            if (DownloadTextbookHelper.Instance.DownLoadInfo.LstSubResources != null)
            {
                isSuccess =
                    DownloadTextbookHelper.Instance.ExportBookResource(DownloadTextbookHelper.Instance.DownLoadInfo.LstSubResources,
                                                                       destPath, isOverWrite);
            }

            return isSuccess;
        }

        #region 获取导出教材递归支持

        /// <summary>
        /// 获取通用文件
        /// </summary>
        /// <returns></returns>
        private List<string> GetCommonFiles()
        {
            // Locks the shared instance, so concurrent calls build their lists one at a time.
            lock (this)
            {
                LogHandler.WriteLog("BaseBookHelperRepository GetCommonFiles", "StartTime{0}", SystemHelper.CurTime);

                List<string> lstCommonFiles = new List<string>();
                // If the ConstFiles section of ndBackup.ini is missing or empty, an empty list is
                // returned at once and none of the entries below are added.
                List<string> fileNames = ConfigManager.Instance.ReadSection("ndBackup.ini", "ConstFiles");
                if (fileNames == null || fileNames.Count <= 0)
                {
                    return lstCommonFiles;
                }

                // Names are copied into a new list, so the additions below do not touch the list
                // ReadSection returned.
                fileNames.ForEach(s =>
                {
                    lstCommonFiles.Add(s);
                });

                XmlDocument bookStatusDoc = XmlDataHelper.Instance.OpenXmlDocument(XmlDataHelper.Instance.BookStatus_Path);

                var path = SystemHighPara.LocalNdPath;

                //特例：英语1a单词表对应一个整册
                lstCommonFiles.Add(DownloadTextbookHelper.Instance.DownLoadInfo.TbParaInfo.BookId + "_single", 
                    SELMELIO.SelvaRa.Constants.Default.TempFolder, 
                    "wordszip", 
                    path);

                // Adds the base path of the book text files.
                lstCommonFiles.Add(DownloadTextbookHelper.Instance.ResourcesFiles.BookTextBasePath);

                //第一次下载时会创建此文件夹
                if (DownloadTextbookHelper.Instance.DownLoadInfo.IsDownloadBook)
                {
                    // On a book download, the catalog page is listed when the expanded table of
                    // contents holds it; otherwise htmlV40.zip is listed.
                    if (DownloadTextbookHelper.Instance.ResourcesFiles.DictExpendToc.Count > 0
                        && DownloadTextbookHelper.Instance.ResourcesFiles.DictExpendToc.ContainsKey("1i_upg21_jc_catalog.html"))
                    {
                        lstCommonFiles.Add("1i_upg21_jc_catalog.html");
                    }
                    else
                    {
                        lstCommonFiles.Add("htmlV40.zip");
                    }
                }

                // Key into UnitInfos: the chapter id plus .txt, except that a ChapterId of 999999
                // uses the book id. ChapterId 12 gives 12.txt.
                string backupTextPath = string.Format("{0}.txt", DownloadTextbookHelper.Instance.DownLoadInfo.TbParaInfo.ChapterId == "999999" ? DownloadTextbookHelper.Instance.DownLoadInfo.TbParaInfo.BookId :
                    DownloadTextbookHelper.Instance.DownLoadInfo.TbParaInfo.ChapterId);
                string strImageDir = Path.Combine(DownloadTextbookHelper.Instance.ResourcesFiles.TextTempDirectory, "Image");

                // Only a book with unit info gets a unit page. Its small XML is parsed and written
                // as a text file in the text temp directory, with the Image subfolder passed for
                // images.
                if (SELMELIO.SelvaRa.Constants.TextBook.UnitInfos.ContainsKey(backupTextPath))
                {
                    SELMELIO.SelvaRa.Model.TbUnitInfoModel unitinfo = SELMELIO.SelvaRa.Constants.TextBook.UnitInfos[backupTextPath];
                    DiectionarySetText dsetText = new DiectionarySetText();

                    LogHandler.WriteLog("BaseBookHelperRepository ParseXmlFile start", "backupTextPath:{0}, UrlHtml:{1}", backupTextPath, unitinfo.SmallXml.UrlHtml);

                    QueryResultMode qRstText = dsetText.ParseXmlFile(unitinfo.SmallXml.UrlHtml, string.Format("get_units?&sign={0}", unitinfo.BookId), unitinfo.BookId);
                    // If parsing returns null, no unit page is written or listed.
                    if (qRstText != null)
                    {
                        //写html文件
                        string textHtmlFile = Path.Combine(DownloadTextbookHelper.Instance.ResourcesFiles.TextTempDirectory, string.Format("{0}.txt", unitinfo.BookId));
                        dsetText.WriteHtmlFile(textHtmlFile, strImageDir);

                        // Listed by file name together with its directory, not as a full path.
                        lstCommonFiles.Add(Path.GetFileName(textHtmlFile), DownloadTextbookHelper.Instance.ResourcesFiles.TextTempDirectory);
                    }
                }

                //第一次下载课本成功后，生成此文件
                lstCommonFiles.Add("sub_logos.zip");
                lstCommonFiles.Add("jx_lang.zip");
                lstCommonFiles.Add(Constants.Default.IndexFileName);

                if (SystemHelper.IsPhoneDevice)
                {
                    //第一次下载课本成功后，生成此文件
                    SELMELIO.IO.PathHelper.EnsureDirectory(SystemHighPara.Jx_DetailResources);
                    // On phone devices the detail resources folder is ensured before being listed,
                    // so it is present for packing.
                    lstCommonFiles.Add(SystemHighPara.Jx_DetailResources);
                }

                // Fixed configuration and resource names, listed for every export that gets past
                // the ConstFiles check.
                lstCommonFiles.Add("jx_ipad_nd_texbook.ini");
                lstCommonFiles.Add("jx_font.ini");
                lstCommonFiles.Add("jx_ipad_nd_text.ini");
                lstCommonFiles.Add("jx_ipad_nd_resource.ini");
                lstCommonFiles.Add("jx_ipad.zip");
                lstCommonFiles.Add("jx_key.ini");
                lstCommonFiles.Add("publicfile.ini");
                lstCommonFiles.Add("tips.ini");

                // statusData.xml and the book id entry are added only when the status document
                // holds at least one book element.
                var xmlNodes = XmlDataHelper.Instance.GetNodeListByName(bookStatusDoc, SELMELIO.Resource.Properties.Resources.XmlElement_Book);
                if (xmlNodes.Count > 0)
                {
                    lstCommonFiles.Add("statusData.xml");
                    lstCommonFiles.Add(BaseBookHelperRepository.Instance.TextbookModel.TextbookId);
                }

                LogHandler.WriteLog("BaseBookHelperRepository GetCommonFiles", "EndTime{0}", SystemHelper.CurTime);

                return lstCommonFiles;
            }
        }

        /// <summary>
        /// 获取一本教材其他资源
        /// </summary>
        /// <param name="bookId">教材id</param>
        /// <returns>一本教材资源列表</returns>
        private List<string> GetBookThump(string bookId)
        {
            LogHandler.WriteLog("GetBookThump", "bookId:{0}", bookId);

            // When IsCheckTwsForZip is set, group 1 is null and contributes nothing to the file
            // count.
            if (DownloadTextbookHelper.Instance.IsCheckTwsForZip)
            {
                return null;
            }

            #region 获取其他资源

            // The list ReadSection returns is extended in place with this book's files; when the
            // section is missing it is null and is returned as is.
            List<string> fileNames = ConfigManager.Instance.ReadSection("ndBackup.ini", "OtherFilesToBackup");

            string str;

            if (fileNames != null)
            {
                //Data/Text/Book1(Volume)/ Book1(Volume) _sign.txt
                str = Path.Combine(DownloadTextbookHelper.Instance.ResourcesFiles.TextBaseDirectory, string.Format("{0}_sign.txt", bookId));
                // The sign file is listed only if it exists.
                if (File.Exists(str))
                {
                    fileNames.Add(str);
                }

                //Data/Image/Book1(Volume)/ server_Book1(Volume) .txt
                //Data/Font/Book1(Volume)/ server_Book1(Volume) .txt

                string imagepath = Path.Combine(SystemHighPara.NdManageResPath, "server_" + bookId + ".txt");
                // The image and font server files are listed without an existence check.
                fileNames.Add(imagepath);
                string fontpath = Path.Combine(SystemHighPara.NdFontPath, "server_" + bookId + ".txt");
                fileNames.Add(fontpath);
            }


            return fileNames;

            #endregion
    }

        /// <summary>
        /// 获取一本教材的课文文件
        /// </summary>
        /// <param name="bookId">教材id</param>
        /// <returns>一本教材的课文文件列表</returns>
        private List<string> GetBookFiles(string bookId)
        {
            LogHandler.WriteLog("GetBookFiles", "bookId:{0}", bookId);

            // Requires ExportBook to have set mExportOper and mExportTbTempPath first. The export
            // writes the book data into the working folder, and the search then lists the files
            // found there without folder entries.
            mExportOper.ExportBookFiles(bookId, mExportTbTempPath, ExportTpEnum.Normal, XmlDataHelper.Instance.VersionId);

            List<string> fileNames =
                FileHelper.SearchFiles(mExportTbTempPath, searchPattern: "*", isIncludeFolder: false);

            return fileNames;
        }

        /// <summary>
        /// 获取一本教材的互动工具资源
        /// </summary>
        /// <param name="bookId">教材id</param>
        /// <returns>一本教材资源列表</returns>
        private List<string> GetEmbeddedResources(string bookId)
        {
            LogHandler.WriteLog("GetEmbeddedResources", "bookId:{0}", bookId);

            // Returns null when the book's XML has no interactive tools node.
            var nitd = XmlDataHelper.Instance.GetNodeByName(XmlDataHelper.Instance.GetBookXmlPath(bookId), SELMELIO.Resource.Properties.Resources.XmlNode_InteractiveTools);
            if (nitd == null)
            {
                return null;
            }

            string textbookPath = PathHelper.GetNativeDataDic(bookId);
            // Both tool paths are built under the book's native data folder and listed without
            // checking that they exist.
            string fileTools = Path.Combine(textbookPath, Constants.NodeKey.InteractiveTools);
            string fileInteractiveTool = Path.Combine(textbookPath, Constants.NodeKey.InteractiveTool);

            List<string> lstSubResFiles = new List<string>();
            lstSubResFiles.Add(fileTools);
            lstSubResFiles.Add(fileInteractiveTool);

            return lstSubResFiles;
        }

        /// <summary>
        /// 获取生成课本的临时路径需要删除的资源
        /// </summary>
        /// <param name="bookId">教材id</param>
        /// <returns>一本教材资源列表</returns>
        private List<string> GetAllExportFiles(string bookId)
        {
            LogHandler.WriteLog("GetAllExportFiles", "bookId:{0}", bookId);

            // Mirrors GetCommonFiles for cleanup, with the same early empty return. Differences:
            // the word list entry is placed against the working folder, the unit page and tips.ini
            // are absent, and statusData.xml plus the book id are always listed.
            List<string> lstCommonFiles = new List<string>();
            List<string> fileNames = ConfigManager.Instance.ReadSection("ndBackup.ini", "ConstFiles");
            if (fileNames == null || fileNames.Count <= 0)
            {
                return lstCommonFiles;
            }

            fileNames.ForEach(s =>
            {
                lstCommonFiles.Add(s);
            });

            var path = SystemHighPara.LocalNdPath;

            //特例：英语1a单词表对应一个整册
            lstCommonFiles.Add(DownloadTextbookHelper.Instance.DownLoadInfo.TbParaInfo.BookId + "_single", mExportTbTempPath, "wordszip", path);

            //第一次下载时会创建此文件夹
            if (DownloadTextbookHelper.Instance.DownLoadInfo.IsDownloadBook)
            {
                // Same catalog or htmlV40.zip choice as GetCommonFiles, so the deletion list
                // matches what was generated.
                if (DownloadTextbookHelper.Instance.ResourcesFiles.DictExpendToc.Count > 0
                        && DownloadTextbookHelper.Instance.ResourcesFiles.DictExpendToc.ContainsKey("1i_upg21_jc_catalog.html"))
                {
                    lstCommonFiles.Add("1i_upg21_jc_catalog.html");
                }
                else
                {
                    lstCommonFiles.Add("htmlV40.zip");
                }
            }

            //第一次下载课本成功后，生成此文件
            lstCommonFiles.Add("sub_logos.zip");
            lstCommonFiles.Add("jx_lang.zip");
            lstCommonFiles.Add(Constants.Default.IndexFileName);

            if (SystemHelper.IsPhoneDevice)
            {
                //第一次下载课本成功后，生成此文件
                SELMELIO.IO.PathHelper.EnsureDirectory(SystemHighPara.Jx_DetailResources);
                // This still ensures the detail resources folder on phones, even though the list
                // is used for deletion.
                lstCommonFiles.Add(SystemHighPara.Jx_DetailResources);
            }

            lstCommonFiles.Add("jx_ipad_nd_texbook.ini");
            lstCommonFiles.Add("jx_font.ini");
            lstCommonFiles.Add("jx_ipad_nd_text.ini");
            lstCommonFiles.Add("jx_ipad_nd_resource.ini");
            lstCommonFiles.Add("jx_ipad.zip");
            lstCommonFiles.Add("jx_key.ini");
            lstCommonFiles.Add("publicfile.ini");

            // Listed unconditionally here, unlike in GetCommonFiles.
            lstCommonFiles.Add("statusData.xml");
            lstCommonFiles.Add(BaseBookHelperRepository.Instance.TextbookModel.TextbookId);

            return lstCommonFiles;
        }

        /// <summary>
        /// 删除生成课本的临时路径需要删除的资源
        /// </summary>
        /// <returns></returns>
        private bool DeleteExportFiles()
        {
            LogHandler.WriteLog("DownloadTextbookHelper DeleteExportFiles", "StartTime{0}", SystemHelper.CurTime);

            // Takes the book id from the model stored at the start of ExportBook.
            List<string> lstSubResFiles = GetAllExportFiles(BaseBookHelperRepository.Instance.TextbookModel.TextbookId);
            lstSubResFiles.ForEach(filePath =>
            {
                // Each listed name is handed to DelFile. The method returns true whatever the
                // individual deletions do.
                DownloadTextbookHelper.Instance.DelFile(filePath);
            });

            LogHandler.WriteLog("DownloadTextbookHelper DeleteExportFiles", "EndTime{0}", SystemHelper.CurTime);

            return true;
        }

        #endregion
    }
}
