/*
 * Drives the batch import of point-read packs on a background worker, and reports progress and
 * results through callbacks and events. For each pack, ImportBook unzips it, reads its identity,
 * and lets ImportBookFilesInfo write the state data to the database, downloading a separate state
 * JSON from the server when the pack lacks resource detail. It then has ImportBookFiles copy the
 * textbook, chapter and answer folders into the resource root before placing the book on the
 * shelf. DoWorkerArg must be set before ImportBook runs, because its Cancel flag is read for every
 * pack and its Result receives the ResultModel.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using SELMELIO.Data;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using SELMELIO.Logs;
using SELMELIO.Threading;
using SELMELIO.Enums;
using SELMELIO.OsInfo;
using SELMELIO.HttpProxy;
using SetProcessValue = SELMELIO.Utilities.SetProcessValue;
using AddMyTextBook = SELMELIO.Utilities.AddMyTextBook;
using ShowQuestionMessgae = SELMELIO.Utilities.ShowQuestionMessgae;
using System.Windows.Controls;
using System.ComponentModel;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 导入教材的结果模型
    /// </summary>
    public class ResultModel
    {
        string msg;

        public string Message
        {
            get { return msg; }
            set { msg = value; }
        }

        bool isNeedUpdate = false;

        public bool IsNeedUpdate
        {
            get { return isNeedUpdate; }
            set { isNeedUpdate = value; }
        }
    }

    /// <summary>
    /// 有参数的事件参数
    /// </summary>
    public class StringEventArg : EventArgs
    {
        string msg;

        public string Message
        {
            get { return msg; }
            set { msg = value; }
        }

        public StringEventArg(string msg)
        {
            this.Message = msg;
        }
    }

    /// <summary>
    /// 导入教材管理类
    /// </summary>
    public class ImportTbManager
    {
        /// <summary>
        /// Rebuilt by ImportBookFilesInfo for each pack and then read by ImportBookFiles, so those
        /// two must run in that order for the same pack.
        /// </summary>
        PackHelper mPackHelper;
        /// <summary>
        /// Replaced once in ImportBook and again in ImportBookFilesInfo; ImportBookFiles and the
        /// shelf update use the latest instance's TextBookId and TbName.
        /// </summary>
        ImportTbFiles mImportOper;
        TransferTextBookDataAccess mTransferTextBookDA = new TransferTextBookDataAccess();

        /// <summary>
        /// Set to the download folder only when a state JSON was fetched from the server; otherwise
        /// it is null and DeleteImportFiles has nothing to remove.
        /// </summary>
        string mImportPath;
        DoWorkEventArgs doWorkArg;

        public DoWorkEventArgs DoWorkerArg
        {
            get { return doWorkArg; }
            set { doWorkArg = value; }
        }

        SetProcessValue setProcessValueCallBack;
        AddMyTextBook addMyTextBookCallBack;
        ShowQuestionMessgae showQuestionMessgaeCallBack;

        public SetProcessValue SetProcessValueCallBack
        {
            get { return setProcessValueCallBack; }
            set { setProcessValueCallBack = value; }
        }

        public AddMyTextBook AddMyTextBookCallBack
        {
            get { return addMyTextBookCallBack; }
            set { addMyTextBookCallBack = value; }
        }

        public ShowQuestionMessgae ShowQuestionMessgaeCallBack
        {
            get { return showQuestionMessgaeCallBack; }
            set { showQuestionMessgaeCallBack = value; }
        }

        /// <summary>
        /// A public delegate field raised with short status texts; every raise is null-checked, so
        /// it may stay unset.
        /// </summary>
        public EventHandler<StringEventArg> ShowCurrentTitleHandler;

        /// <summary>
        /// Overall batch percentage; ImportBookFiles reuses it for fixed per-book stages (0, 10,
        /// 30) before ImportBook overwrites it with the batch value.
        /// </summary>
        double progress = 0.0;
        ResultModel resultModel = new ResultModel();

        /// <summary>
        /// 批量导入教材的包
        /// </summary>
        /// <param name="packageFullNames">要导入的点读包文件全路径集合</param>
        /// <param name="UpdateDownloadBookCallback">更新下载资源的状态信息回调</param>
        /// <param name="CheckBookIsShowCallback">检查主界面上该教材是否已经存在界回调</param>
        public void ImportBook(string[] packageFullNames,
            Func<string, string, bool> UpdateDownloadBookCallback = null,
          Func<string, bool> CheckBookIsShowCallback = null)
        {
            //从点读包ZIP文件中提取各相关的数据文件到指定的文件夹中
            for (int i = 0; i < packageFullNames.Length; ++i)
            {
                // Cancel is checked before each pack and again after its state import; on cancel
                // the add-book callback gets null and the method returns without setting
                // DoWorkerArg.Result.
                if (doWorkArg.Cancel)
                {
                    if (this.addMyTextBookCallBack != null)
                        this.addMyTextBookCallBack(null);

                    return;
                }
                ThreadHelper.CheckPauseAndStop(UpdateWin.ThreadProcUpdateInfo);

                string fileName = packageFullNames[i];
                if (ShowCurrentTitleHandler != null)
                {
                    ShowCurrentTitleHandler(this, new StringEventArg("进度【" + (i + 1) + "/" +
                        packageFullNames.Length + "】:正在提取文件...."));
                }

                string newPathName = Path.GetFileNameWithoutExtension(fileName);

                // Each pack unzips into its own folder named after the file without its extension,
                // e.g. math1.zip goes to <import path>\math1, so two packs with the same file name
                // share a folder.
                string strOutDir = SELMELIO.Configuration.BookConfigManager.GetValue(SELMELIO.AppType.PackPort.GetEnumDescription(), PathKey.PackImportPath) +
                    "\\" + newPathName;

                new SELMELIO.Utilities.ZipHelper().UnZipFile(fileName, strOutDir);

                mImportOper = new ImportTbFiles();
                // A pack whose tool JSON gives no bookmark identity is skipped without any
                // message.
                if (!mImportOper.InitData(strOutDir + "\\" + new PackHelper().ToolJsonFName))
                    continue;

                bool isShow = false;

                var userId = mImportOper.UserId;
                var bookId = mImportOper.TextBookId;
                // For a book this user already imported, isShow records whether the main window
                // shows it now, the download-update callback is called early with the unpacked
                // folder, and the current progress is reported again.
                if (mImportOper.IsImportExists(userId, bookId))
                {
                    if (CheckBookIsShowCallback != null)
                    {
                        if (CheckBookIsShowCallback(bookId))
                        {
                            isShow = true;
                        }
                    }

                    if (UpdateDownloadBookCallback != null)
                    {
                        UpdateDownloadBookCallback(bookId, strOutDir);
                    }

                    if (setProcessValueCallBack != null)
                    {
                        setProcessValueCallBack(progress);
                    }
                }

                bool isSuccessed = false;
                SELMELIO.Models.TransferTextbookModel transTBMdl = null;
                // With a show-check callback, the wait predicate returns true at once when the
                // book was not shown at the start; otherwise it returns true only after the main
                // window stops showing the book, and ImportBookFilesInfo polls it until then.
                if (CheckBookIsShowCallback == null)
                {
                    isSuccessed = ImportBookFilesInfo(strOutDir, out transTBMdl, UpdateDownloadBookCallback, null);
                }
                else
                {
                    isSuccessed = ImportBookFilesInfo(strOutDir, out transTBMdl, UpdateDownloadBookCallback, (id) =>
                     {
                         return !isShow || !CheckBookIsShowCallback(id);
                     });
                }
                if (isSuccessed == true)
                {
                    // Each successful pack replaces the message, so after a batch it names only
                    // the last imported book.
                    resultModel.Message = "成功导入以下教材：\r\n【" + mImportOper.TbName + "】";
                    if (addMyTextBookCallBack != null)
                        addMyTextBookCallBack(null);
                }
                else
                    continue;

                //批量导入停止后返回
                if (doWorkArg.Cancel)
                {
                    if (this.addMyTextBookCallBack != null)
                        this.addMyTextBookCallBack(null);

                    return;
                }

                //将PackPath_Import中的文件导入到个人空间中
                ImportBookFiles(strOutDir);

                //教材放上书架: 包中的教材状态记录, 归当前登录用户, 资源在导入的位置
                transTBMdl.UserID = SELMELIO.Common.AppGlobal.CurrUserId;
                // The shelf record is reassigned to the logged-in user, whichever user the pack
                // came from, and pointed at the copied textbook folder under the import resource
                // root.
                transTBMdl.TbResRootPath = ImportResDirHelper.GetImportResDirPath() + "\\Lantevan\\Textbooks\\" + mImportOper.TextBookId;
                mTransferTextBookDA.UpdateTB(transTBMdl);

                // Progress counts finished packs: pack 2 of 4 gives 2 / 4 * 100 = 50, and the cast
                // makes the division floating point.
                progress = (double)(i + 1) / packageFullNames.Length * 100;
                if (ShowCurrentTitleHandler != null)
                {
                    ShowCurrentTitleHandler(this, new StringEventArg("进度【" + (i + 1) + "/" + packageFullNames.Length + "】:正在执行清空蛋操作...."));
                }

                ThreadHelper.CheckPauseAndStop(UpdateWin.ThreadProcUpdateInfo);

                if (setProcessValueCallBack != null)
                    setProcessValueCallBack(progress);
            }

            // Reached only when the loop ends without a cancel.
            this.DoWorkerArg.Result = resultModel;
        }

        /// <summary>
        /// 通过指定的目录进行导入教材的资源文件信息
        /// </summary>
        /// <param name="basePath">指定要导入的目录</param>
        /// <param name="UpdateDownloadBookCallback">更新下载资源的状态信息回调</param>
        /// <param name="CheckBookIsShowCallback">检查主界面上该教材是否已经存在界回调</param>
        /// <returns>执行成功返回true，否则false</returns>
        bool ImportBookFilesInfo(string basePath, out SELMELIO.Models.TransferTextbookModel transTBMdl,
            Func<string, string, bool> UpdateDownloadBookCallback = null,
            Func<string, bool> CheckBookIsShowCallback = null)
        {
            // The out value is null on every false return.
            transTBMdl = null;
            if (string.IsNullOrEmpty(basePath))
                return false;

            //如果文件夹不存在，就返回
            PackHelper packOper = new PackHelper();
            string tempPath = basePath + "\\" + packOper.ToolJsonFName;
            // Both the folder and the tool JSON inside it must exist.
            if (!Directory.Exists(basePath) || File.Exists(tempPath) == false)
                return false;

            mPackHelper = new PackHelper(tempPath);
            mImportOper = new ImportTbFiles();
            if (!mImportOper.InitData(tempPath))
            {
                return false;
            }
            // The book id is later joined into folder paths, so it must be a single folder name;
            // null passes this check.
            if (!IsPathSegment(mImportOper.TextBookId))
                return false;
            mImportPath = null;

            //如果包含有资源信息，直接导入并生成下载的文件，生成地址为json的设置目录
            bool isContainResInfo = false;
            // First pass, on the pack's own state JSON; when that file lacks resource detail
            // nothing is written yet and the flag comes back false.
            if (!mImportOper.ImportBookStateInfo(mPackHelper.BookStateJsonFile, ref isContainResInfo))
                return false;

            //如果没有包含资源的信息，则从服务器端下载状态信息表
            if (isContainResInfo == false)
            {
                LogHelper.WriteRecord("1.获取【" + mImportOper.TbName + "】教材状态信息【单独JSON文件】开始：\r\n");

                //得到url路径
                HttpProxyObject httpOper = HttpProxyObject.GetInstance();
                string baseUrl = httpOper.GetBaseUrl();
                // Without a server base URL, the user sees a dialog and this pack fails.
                if (string.IsNullOrEmpty(baseUrl))
                {
                    new TipWin("操作提示", "获取点读包教材状态【${BookName}】失败：\r\n\r\n服务器端没有【${BookId1}】教材的点读包记录资源。".
                        Replace("${BookName}", mImportOper.TbName).Replace("${BookId1}", mImportOper.TextBookId)).ShowDialogOnUi();
                    return false;
                }

                HttpProxyObject.SetCookieToken();

                // Drops the last character of the base URL before the book-specific address is
                // built from it.
                baseUrl = baseUrl.Substring(0, baseUrl.Length - 1);
                var tbResPath = baseUrl;
                tbResPath = Utility.SwitchApiUrl(tbResPath, mImportOper.TextBookId);
                //获取教材状态资源信息接口可以下载地址
                LogHelper.WriteRecord("获取【" + mImportOper.TbName + "】教材状态信息【单独JSON文件】，源地址：" + tbResPath);

                //生成存储新JSON文件要存储位置
                var dirPath = mPackHelper.BookrDirList + "/" + mImportOper.TextBookId;
                mTransferTextBookDA.CreateObjPath(dirPath, 10);
                // The downloaded JSON is saved under BookrDirList/<bookId> with the pack's state
                // file name.
                var jsonName = Path.Combine(dirPath, packOper.BookStateJsonFileName);
                if (HttpProxyObject.DownloadFile(tbResPath, jsonName, true) == false)
                {
                    new TipWin("操作提示", "获取点读包教材状态【${BookName}】失败：\r\n\r\n服务器请求数据出现异常。".
                        Replace("${BookName}", mImportOper.TbName).Replace("${BookId1}", mImportOper.TextBookId)).ShowDialogOnUi();
                    return false;
                }
                //获取教材状态资源可以存储地址
                LogHelper.WriteRecord("\r\n获取【" + mImportOper.TbName + "】教材状态信息【单独JSON文件】，保存当地址：" + jsonName + "\r\n");

                //执行导入目作
                LogHelper.WriteRecord("\r\n执行导入【" + mImportOper.TbName + "】教材状态信息【单独JSON文件】操作：\r\n");
                // Second pass, with the downloaded file; if that file also lacks resource detail,
                // this returns true again with the flag still false and nothing imported.
                if (!mImportOper.ImportBookStateInfo(jsonName, ref isContainResInfo))
                    return false;
                // Remembered so that DeleteImportFiles can later remove the downloaded folder.
                mImportPath = dirPath;
                transTBMdl = TransferTextbookModel.GetBookState(jsonName);
                LogHelper.WriteRecord("获取【" + mImportOper.TbName + "】教材状态信息【单独JSON文件】完成\r\n");
            }
            else
            {
                transTBMdl = TransferTextbookModel.GetBookState(mPackHelper.BookStateJsonFile);
            }

            // Both branches need a readable transfer record; if there is none, this throws.
            if (transTBMdl == null)
                throw new Exception("导入教材文件失败，文件数据不符合要求！");

            //更新质检文档等轻应用资源
            DealHelper.UpdateChartsDatas(transTBMdl);

            //检查主界面上该教材是否已经存在
            if (CheckBookIsShowCallback != null)
            {
                bool isCanExec = false;
                // Polls the callback repeatedly, with no delay or limit, until it returns true.
                while (isCanExec == false)
                {
                    isCanExec = CheckBookIsShowCallback(mImportOper.TextBookId);
                }
            }

            //移除资源，并从远程下载该教材
            if (ShowCurrentTitleHandler != null)
            {
                ShowCurrentTitleHandler(this, new StringEventArg("正在准备导入资源，还没有点读资源，可能需要等待比较长一点的时间，请耐心等!"));
            }

            LogHelper.WriteRecord("正在准备导入资源，还没有点读资源，可能需要等待比较长一点的时间，请耐心等!！\r\n");

            if (UpdateDownloadBookCallback != null)
            {
                // mImportPath is null here when the pack carried its own resource detail.
                UpdateDownloadBookCallback(transTBMdl.BookId, mImportPath);
            }

            return true;
        }

        /// <summary>
        /// 导入教材Json里面的资源文件
        /// </summary>
        /// <param name="srcPath">资源文件存储地址</param>
        /// <param name="isOverWrite">如果存储地址发现已经存在文件，是否进行覆盖操作</param>
        /// <returns>执行成功返回true，否则false</returns>
        bool ImportBookFiles(string srcPath, bool isOverWrite = true)
        {
            if (ShowCurrentTitleHandler != null)
            {
                ShowCurrentTitleHandler(this, new StringEventArg("正在准备导入，请耐心等待！"));
            }

            // An empty resource root fails before anything is copied.
            string resTotalPath = ImportResDirHelper.GetImportResDirPath();
            if (string.IsNullOrEmpty(resTotalPath))
                return false;
            if (!IsPathSegment(mImportOper.TextBookId))
                return false;
            // All copies go under <root>\Lantevan, into Textbooks, Chapters and Topical subfolders
            // named by the book id.
            resTotalPath = resTotalPath + "\\Lantevan";

            progress = 0.0;
            if (ShowCurrentTitleHandler != null)
            {
                ShowCurrentTitleHandler(this, new StringEventArg("进度:" + Math.Round(progress, 2) + "%,正在准备导入资源...."));
            }

            string srcTBCoverPath = mPackHelper.CoverPicPath;
            // The source is the folder holding the pack's cover picture, which replaces the
            // srcPath argument.
            srcPath = Path.GetDirectoryName(srcTBCoverPath);
            if (string.IsNullOrEmpty(srcPath))
                return false;
            string destPath = resTotalPath + "\\Textbooks\\" + mImportOper.TextBookId;
            if (!string.IsNullOrEmpty(destPath))
            {
                if (Directory.Exists(destPath) == false)
                    Directory.CreateDirectory(destPath);
            }
            Utility.Overwrite(srcPath, destPath, isOverWrite);

            string srcPath1 = mPackHelper.DictTbZipPath;
            // The dictionary zip and the answer JSON are copied only when the helper's paths
            // exist, but the copies read them from the dict\all and answer subfolders of the cover
            // folder.
            if (File.Exists(srcPath1) == true)
            {
                string destPath1 = destPath + "\\dict\\all\\data.zip";
                srcPath1 = srcPath + "\\dict\\all\\data.zip";
                Utility.Overwrite(srcPath1, destPath1, isOverWrite);
            }
            string srcPath2 = mPackHelper.AnswerTbZipPath;
            if (File.Exists(srcPath2) == true)
            {
                string destPath2 = destPath + "\\answer\\data.json";
                srcPath2 = srcPath + "\\answer\\data.json";
                Utility.Overwrite(srcPath2, destPath2, isOverWrite);
            }

            // Stage progress values are fixed steps, not measured amounts.
            progress = 10.0;
            if (ShowCurrentTitleHandler != null)
            {
                ShowCurrentTitleHandler(this, new StringEventArg("进度:" + Math.Round(progress, 2) + "%,正在准备导入目录资源...."));
            }

            srcPath = mPackHelper.BookrDirList;
            destPath = resTotalPath + "\\Chapters\\" + mImportOper.TextBookId;
            if (!string.IsNullOrEmpty(destPath))
            {
                if (Directory.Exists(destPath) == false)
                    Directory.CreateDirectory(destPath);
            }
            Utility.Overwrite(srcPath, destPath, isOverWrite);

            progress = 30.0;
            if (ShowCurrentTitleHandler != null)
            {
                ShowCurrentTitleHandler(this, new StringEventArg("进度:" + Math.Round(progress, 2) + "%,正在准备导入答疑难点的资源...."));
            }

            srcPath = mPackHelper.Controls_answerdataJsonStr1;
            destPath = resTotalPath + "\\Topical\\" + mImportOper.TextBookId;
            if (!string.IsNullOrEmpty(destPath))
            {
                if (Directory.Exists(destPath) == false)
                    Directory.CreateDirectory(destPath);
            }
            bool rt = Utility.Overwrite(srcPath, destPath, isOverWrite);


            //导入每一册的同步提醒停止音频文件
            DealHelper dealCP = new DealHelper();
            // The sound files, the apps folder and the board theme background are handled by
            // DealHelper after the book folders are copied.
            dealCP.CopySoundFiles(mPackHelper.Controls_SoundCopyPath);

            //设置apps
            dealCP.ImportAppsDir(mPackHelper.Controls_AppsDir);

            //导入电子白板主题的背景图片数据
            dealCP.ChangeBoardThemeBK();

            progress = 30.0;

            return true;
        }

        /// <summary>
        /// The same single-folder-name check as in ImportTbFiles; null passes.
        /// </summary>
        private static bool IsPathSegment(string name)
        {
            return name == null
                || (name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "." && name != "..");
        }

        /// <summary>
        /// 删除导入文件夹
        /// </summary>
        /// <returns>执行成功返回true</returns>
        public bool DeleteImportFiles()
        {
            // On cancel, nothing is deleted and false is returned.
            if (this.doWorkArg != null && this.doWorkArg.Cancel == true)
                return false;
            if (string.IsNullOrEmpty(mImportPath) == false)
            {
                Utility.DeleteDirectory(mImportPath);
            }
            // A recorded HTTP failure makes the method return false even after the folder was
            // deleted.
            if (HttpProxyObject.IsFailHtppWeb == true)
                return false;

            return true;
        }
    }
}
