/*
 * Builds the chapter tree of one textbook, tracks which chapters are checked, and packs the user's
 * lesson data for those chapters into an encrypted package. SetChapterList loads the flat chapter
 * list and links every chapter to its parent. ChapterCheckBoxClick recounts the selection and
 * estimates its size from locally stored user resources. ExportBookUserReses fills a cache folder
 * named after the textbook ID with a state file, bookmarks in one exchange mode, one FDF per
 * checked page through a caller-supplied callback, and the resource files. It then zips that
 * folder and encrypts the zip into the destination. Progress is reported through
 * SetProcessCallback, cancellation is polled from DoWorkerArgs between steps, and
 * DeleteExportUserResFiles removes what an interrupted run leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.CalveNix;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.SelvaRa.Paramter;
using SELMELIO.ZaldeNix;
using Newtonsoft.Json;
using lanvoto.utility;
using lanvoto.reader;

namespace SELMELIO.SelvaRa.ViewModel
{
    /// <summary>
    /// 导出章节用户资源视图模型
    /// </summary>
    public class ExportChapterUserResesVM : BaseModel
    {
        #region ---Delegate---
        /// <summary>
        /// 后台导出回调
        /// </summary>
        public DoWorkEventArgs DoWorkerArgs { get; set; }

        /// <summary>
        /// 根据Index导出FDF文件
        /// </summary>
        public ExportFDFByIndex ExportFDFByIndexCallBack { get; set; }

        /// <summary>
        /// 设置导出进度
        /// </summary>
        public SetProcess SetProcessCallback { get; set; }
        #endregion

        /// <summary>
        /// Extension of the final encrypted package; the intermediate archive built in the cache
        /// directory uses ".zip".
        /// </summary>
        private readonly string userResesPackExt = ".dzip";//资源包扩展名
        /// <summary>
        /// Flat list of every chapter of the current textbook, replaced by SetChaptersByTbId; it is
        /// the list the checked-state queries scan, so nested chapters are found without walking
        /// the tree.
        /// </summary>
        private ChaptersModelList mChapterList = new ChaptersModelList();
        /// <summary>
        /// Holds only root chapters; children are reached through the ParentChapter links set by
        /// ForeachPropertyNode.
        /// </summary>
        private ObservableCollection<ChaptersModel> mLstParentChapters = new ObservableCollection<ChaptersModel>();
        private UserResourceDataAccess mUserResDA = new UserResourceDataAccess();
        private TextbooksDataAccess mTbDA = new TextbooksDataAccess();
        private PackHelper mPackHelper = new PackHelper();
        private ExportTbFiles mExportTbOper = new ExportTbFiles();
        private string mTextBookID;
        private string mTBName;
        /// <summary>
        /// Set by ExportBookUserReses and read by DeleteExportUserResFiles; both stay null until an
        /// export has started.
        /// </summary>
        private string mZipFile;
        private string mExportUserResesPath;//导出用户资源存储路径
        private int mSelectCount;
        private double mSelectedSize;
        /// <summary>
        /// Loaded on the first ChapterCheckBoxClick that has a checked chapter, then reused on
        /// later clicks.
        /// </summary>
        private UserResourceModelList mUserResList;

        /// <summary>
        /// TextBook ID
        /// </summary>
        public string TextBookID
        {
            get
            {
                return mTextBookID;
            }
            set
            {
                mTextBookID = value;
            }
        }

        /// <summary>
        /// 教材名称
        /// </summary>
        public string TBName
        {
            get { return mTBName; }
            set
            {
                mTBName = value;
            }
        }

        /// <summary>
        /// 选择数量
        /// </summary>
        public int SelectCount
        {
            get { return mSelectCount; }
            set
            {
                mSelectCount = value;
                OnPropertyChanged(() => SelectCount);
            }
        }

        /// <summary>
        /// 选择大小（单位M）
        /// </summary>
        public double SelectedSize
        {
            get { return mSelectedSize; }
            set
            {
                mSelectedSize = value;
                OnPropertyChanged(() => SelectedSize);
            }
        }

        /// <summary>
        /// 父节点集合
        /// </summary>
        public ObservableCollection<ChaptersModel> LstParentChapters
        {
            get { return mLstParentChapters; }
            set
            {
                mLstParentChapters = value;
                OnPropertyChanged(() => LstParentChapters);
            }
        }

        #region 方法--Methods
        /// <summary>
        /// 设置截止开始至结束节点目录结构
        /// </summary>
        /// <param name="tbId"></param>
        public void SetChapterList(string tbId)
        {
            // An empty ID clears the flat list but leaves LstParentChapters and TextBookID
            // unchanged.
            if (string.IsNullOrEmpty(tbId))
            {
                mChapterList.Clear();
                return;
            }
            mTextBookID = tbId;
            SetChaptersByTbId(tbId);
        }

        /// <summary>
        /// 根据教材获取章节列表
        /// </summary>
        /// <param name="strTbId"></param>
        private void SetChaptersByTbId(string strTbId)
        {
            if (string.IsNullOrEmpty(strTbId))
            {
                mChapterList?.Clear();
                return;
            }
            ChaptersDataAccess oper = new ChaptersDataAccess();
            mChapterList = oper.GetChaptersByTbId(strTbId);
            if (mChapterList == null || mChapterList.Count == 0)
            {
                return;
            }

            // Roots are chapters whose PId is empty or "0"; they are appended to
            // LstParentChapters, which this method never clears, and their subtrees are linked.
            foreach (var p in mChapterList)
            {
                if (string.IsNullOrEmpty(p.PId) || p.PId == "0")
                {
                    LstParentChapters.Add(p);
                    ForeachPropertyNode(mChapterList, p);
                }
            }
        }

        /// <summary>
        /// 选择目录集合
        /// </summary>
        /// <returns></returns>
        public List<string> GetCheckedChaptersIDs()
        {
            List<string> lstPageIdx = new List<string>();
            // Scans the flat list, so checked chapters at any depth are returned, in list order.
            var lstChapter = mChapterList.Where(o => o.IsChecked == true);
            if (lstChapter != null)
            {
                foreach (var item in lstChapter)
                {
                    lstPageIdx.Add(item.ID);
                }
            }
            return lstPageIdx;
        }

        /// <summary>
        /// 获取选择的页码
        /// </summary>
        /// <returns></returns>
        public List<int> GetCheckedPageNums()
        {
            List<int> lstPageIdx = new List<int>();
            var lstChapter = mChapterList.Where(o => o.IsChecked == true);
            if (lstChapter != null)
            {
                foreach (var item in lstChapter)
                {
                    // Each checked chapter adds its inclusive range StartIndex..EndIndex; chapters
                    // whose indices do not parse as integers add nothing. Overlaps are merged in
                    // first-seen order, e.g. ranges 3–5 and 5–6 give [3, 4, 5, 6].
                    int iStart = 0, iEnd = 0;
                    if (int.TryParse(item.StartIndex, out iStart)
                        && int.TryParse(item.EndIndex, out iEnd))
                    {
                        for (int i = iStart; i <= iEnd; i++)
                        {
                            if (!lstPageIdx.Contains(i))
                            {
                                lstPageIdx.Add(i);
                            }
                        }
                    }
                }
            }
            return lstPageIdx;
        }

        /// <summary>
        /// 遍历测试节点
        /// </summary>
        /// <param name="list"></param>
        /// <param name="node"></param>
        private void ForeachPropertyNode(ChaptersModelList list, ChaptersModel node)
        {
            if (list == null || node == null)
            {
                return;
            }
            // Children are chapters whose PId equals this node's ID; the recursion gives every
            // descendant a ParentChapter reference.
            var plist = list.Where(x => x.PId == node.ID).ToList();
            if (plist.Count >= 0)
            {
                foreach (var item in plist)
                {
                    item.ParentChapter = node;
                    ForeachPropertyNode(list, item);
                }
            }
        }

        /// <summary>
        /// 章节勾选事件
        /// </summary>
        public void ChapterCheckBoxClick()
        {
            // Recomputes the selection count and estimated size in megabytes from the current
            // checked states.
            var lstChapter = mChapterList.Where(o => o.IsChecked == true);
            if (lstChapter != null)
            {
                SelectCount = lstChapter.Count();
                if (SelectCount == 0)
                {
                    SelectedSize = 0;
                    return;
                }
                if (mUserResList == null)
                {
                    mUserResList = mUserResDA.GetAllUserResourcesByTbIdAndUserID
                        (TextBookID, CommonParamter.Instance.LoginUserId);
                }
                if (mUserResList == null || mUserResList.Count == 0)
                {
                    // When chapters are checked but no local user resources exist, 0.01 MB is
                    // shown instead of 0.
                    SelectedSize = 0.01;
                    return;
                }
                List<string> lstSelectId = lstChapter.Select(a => a.ID).ToList();
                // A resource belongs to a checked chapter when its OriTreeCode equals that
                // chapter's ID.
                var lstCheckUserRes = mUserResList.Where(a => lstSelectId.Contains(a.OriTreeCode));
                long? dSize = lstCheckUserRes?.Sum(o => o.FileSize);
                double? ldSizeM = ((double?)dSize) * 1.0;
                // Bytes are converted to megabytes and rounded to two decimals, e.g. 3,145,728
                // bytes gives 3.0. Checked chapters without matching resources sum to 0.
                double? dSizeM = ldSizeM / (1024 * 1024);
                SelectedSize = dSizeM != null ? Math.Round(dSizeM.Value, 2) : 0.01;
            }
            else
            {
                SelectCount = 0;
                SelectedSize = 0;
            }
        }

        /// <summary>
        /// 获取用户资源数据
        /// </summary>
        /// <param name="lstChapterId">目录ID</param>
        /// <returns></returns>
        public List<UserResourceModel> GetCloudUserRes(List<string> lstChapterId)
        {
            if (lstChapterId == null || lstChapterId.Count == 0)
            {
                return null;
            }
            // Sends a GET with the chapter IDs joined by commas as resIds and the logged-in user
            // ID.
            var jsonText = WebRequestHelper.HttpGetRequest(string.Format(WebApiConstants.LIST_RESOURCE_URL + "?resIds={0}&userId={1}", string.Join(",", lstChapterId), CommonParamter.Instance.LoginUserId));
            UserResourceJsonModel resModel =
                JsonConvert.DeserializeObject<UserResourceJsonModel>(jsonText);

            if (resModel == null)
            {
                return null;
            }
            // A missing body returns null, while any result code other than "110" throws.
            if (resModel.Result != "110")
            {
                throw (new Exception("获取平台用户资源失败。"));
            }
            return resModel.UserResourcesList;
        }

        /// <summary>
        /// 获取导出的用户资源
        /// </summary>
        /// <param name="userID"></param>
        /// <param name="bookId"></param>
        /// <param name="lstChapterID"></param>
        /// <returns></returns>
        public List<UserResourceModel> GetExportUserReses(string userID, string bookId, List<string> lstChapterID)
        {
            List<UserResourceModel> lstExportUserReses = new List<UserResourceModel>();
            // Reads the local store on every call rather than the cache used for size estimates.
            // Results are grouped in the order of lstChapterID, and a repeated chapter ID adds its
            // resources twice.
            UserResourceModelList lstUserRes = mUserResDA.GetAllUserResourcesByTbIdAndUserID(bookId, userID);
            if (lstUserRes != null && lstUserRes.Count > 0)
            {
                foreach (var chapterId in lstChapterID)
                {
                    var chapterUserRes = lstUserRes.Where(o => o.OriTreeCode == chapterId);
                    if (chapterUserRes != null)
                    {
                        lstExportUserReses.AddRange(chapterUserRes);
                    }
                }
            }
            return lstExportUserReses;
        }

        /// <summary>
        /// 导出教材用户资源
        /// </summary>
        /// <param name="destPath">导出目录</param>
        /// <param name="lstExportUserRes"></param>
        /// <param name="lstCheckedPageIndex"></param>
        /// <returns></returns>
        public bool ExportBookUserReses(string destPath, List<UserResourceModel> lstExportUserRes, List<int> lstCheckedPageIndex)
        {
            // Returns false without touching disk when no textbook is set or no destination is
            // given.
            if (string.IsNullOrEmpty(this.TextBookID) || string.IsNullOrEmpty(destPath))
            {
                return false;
            }
            // Spaces are removed from the textbook name, and the ID is used when no name is found;
            // the result names both the zip and the package.
            string tbName = TextBookInfoDataHelper.Instance.GetTextBookName(TextBookID);
            if (string.IsNullOrEmpty(tbName))
            {
                tbName = TextBookID;
            }
            else
            {
                tbName = tbName.Replace(" ", string.Empty);
            }

            string packName = tbName + "（备课数据）";
            string cachPath = LantevanPathHelper.GetDataDir();
            string userResesPackName = mPackHelper.CreatePackageName(packName, ".zip");
            // The zip and the staging folder both live in the data directory. The folder is
            // deleted first so files from an earlier run do not end up in the package.
            mZipFile = Path.Combine(cachPath, userResesPackName);
            string exportUserResesPath = Path.Combine(cachPath, TextBookID);
            this.mExportUserResesPath = exportUserResesPath;
            ExplorerHelper.DeleteDir(exportUserResesPath);

            //导出教材状态文件
            bool result = mExportTbOper.ExportBookStateInfo(TextBookID, exportUserResesPath);
            // Progress checkpoints are 10 after the state file, 20 after the FDFs, 30–75 during
            // resource copying, then 90, 95, 98 and 100 while packaging.
            SetProcessCallback?.Invoke(10);
            if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
            {
                return false;
            }

            //导出用户阅读记录
            if (CommonParamter.Instance.DataExChangeType == ExChangeEnum.PackDataSyncCloudToLocal)
            {
                // Bookmarks are written only in the PackDataSyncCloudToLocal exchange mode. This
                // happens before the state-file result is checked, so a failed state export still
                // writes them before returning false.
                BookmarkDataAccess bkDa = new BookmarkDataAccess();
                BookMarkModelList lstBKs = bkDa.GetBookMarkByTbid(TextBookID, CommonParamter.Instance.LoginUserId);
                if (lstBKs != null && lstBKs.Count > 0)
                {
                    mExportTbOper.ExportUserBookMarkInfo(exportUserResesPath, lstBKs.ToList());
                }
            }
            if (!result)
            {
                return false;
            }
            //导出FDF
            result = ExportingPagesFDF(exportUserResesPath, lstCheckedPageIndex);
            SetProcessCallback?.Invoke(20);
            if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
            {
                return false;
            }
            if (!result)
            {
                return false;
            }
            // With no resources to export, result keeps the FDF step's true value and packaging
            // still runs.
            if (lstExportUserRes != null && lstExportUserRes.Count > 0)
            {
                //导出资源
                result = ExportBookUserResesFiles(this.TextBookID, exportUserResesPath, lstExportUserRes);
            }

            SetProcessCallback?.Invoke(75);
            //压缩文件
            if (result)
            {
                // Order is zip, delete folder, encrypt the zip into destPath under a ".dzip" name,
                // then delete the zip. A cancel in between leaves the folder or the zip for
                // DeleteExportUserResFiles.
                mPackHelper.ZipDirectory(exportUserResesPath, mZipFile);
                SetProcessCallback?.Invoke(90);
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return false;
                }
                ExplorerHelper.DeleteDir(exportUserResesPath);
                SetProcessCallback?.Invoke(95);
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return false;
                }
                string packageName = mPackHelper.CreatePackageName(packName, userResesPackExt);
                string toPackageFilePath = Path.Combine(destPath, packageName);
                mPackHelper.EncryptPackage(mZipFile, toPackageFilePath);
                SetProcessCallback?.Invoke(98);
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return false;
                }
                ExplorerHelper.DeleteFile(mZipFile);
                SetProcessCallback?.Invoke(100);
            }

            // False from the resource step skips packaging and leaves the staging folder in place.
            return result;
        }

        /// <summary>
        /// 导出当前教材选择页码的FDF
        /// </summary>
        /// <param name="dirPath">导出目录</param>
        /// <param name="lstCheckedPageIndex">选择的页码</param>
        /// <returns></returns>
        private bool ExportingPagesFDF(string dirPath, List<int> lstCheckedPageIndex)
        {
            // Without a callback this step fails, and so does the whole export.
            if (ExportFDFByIndexCallBack == null)
            {
                return false;
            }
            string pageFdfDir = Path.Combine(dirPath, ExplorerHelper.PackFdfDir);
            if (!Directory.Exists(pageFdfDir))
            {
                Directory.CreateDirectory(pageFdfDir);
            }
            // Writes one file per page, named by page number (page 12 gives "12.fdf"), into the
            // PackFdfDir subfolder. Cancellation is checked after each page.
            foreach (var item in lstCheckedPageIndex)
            {
                string sfdfName = item.ToString() + ".fdf";
                string toFile = Path.Combine(pageFdfDir, sfdfName);
                ExportFDFByIndexCallBack(item, toFile);
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 导出教材用户资源
        /// </summary>
        /// <param name="filesPath">导出文件路径</param>
        /// <param name="lstExportUserRes"></param>
        /// <returns></returns>
        private bool ExportBookUserResesFiles(string bookId, string filesPath, List<UserResourceModel> lstExportUserRes)
        {
            // Any exception is logged and turned into false, so the caller sees a failed export
            // instead of an exception.
            try
            {
                ExplorerHelper.ConfirmPathExist(filesPath);
                //导出用户资源信息
                mExportTbOper.ExportUserResesInfo(filesPath, lstExportUserRes);
                SetProcessCallback?.Invoke(30);
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return false;
                }
                // The copying overload returns silently on cancel, so cancellation is checked
                // again here to report false.
                ExportBookUserResesFiles(filesPath, lstExportUserRes);
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("导出用户资源失败！[ExportBookUserResesFiles]" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 复制教材个人资源到备课包并将个人资源相对路径更改为新相对路径
        /// </summary>
        /// <param name="destPath"></param>
        /// <param name="lstExportUserRes"></param>
        /// <param name="isOverWrite"></param>
        private void ExportBookUserResesFiles(string destPath, List<UserResourceModel> lstExportUserRes, bool isOverWrite = true)
        {
            if (string.IsNullOrEmpty(destPath) || lstExportUserRes == null || lstExportUserRes.Count < 1)
            {
                return;
            }

            ///复制文件到workspace/data/tbId/目录
            string appBaseData = LantevanPathHelper.GetDataDir();
            // The counter advances for every item, including skipped ones, but only copied items
            // report progress.
            int allCount = lstExportUserRes.Count;
            int iloop = 0;
            int iSetPross = 30;
            foreach (var item in lstExportUserRes)
            {
                if (DoWorkerArgs != null && DoWorkerArgs.Cancel)
                {
                    return;
                }
                ++iloop;
                string sourceFileName = PathHelper.GetConvertPath(item.FullPath);
                if (string.IsNullOrEmpty(sourceFileName))
                {
                    continue;
                }

                string destFilePath = Path.GetDirectoryName(sourceFileName.Replace(appBaseData, destPath));
                ExplorerHelper.CopyFile(sourceFileName, destFilePath, isOverWrite);
                // Spreads progress over 30–75. With 4 items, item 1 gives 30 + (int)11.25 = 41 and
                // item 4 gives 75. With 100 items, item 1 computes 30 and is raised to 31 so
                // progress moves. The cap holds 75 as the top.
                int iPross = iSetPross + (int)(iloop * (75d - iSetPross) / allCount);
                if (iPross <= iSetPross)
                {
                    ++iPross;
                }
                if (iPross > 75)
                {
                    iPross = 75;
                }
                SetProcessCallback?.Invoke(iPross);
            }
        }

        /// <summary>
        /// 删除导出使用的文件
        /// </summary>
        public bool DeleteExportUserResFiles()
        {
            // Returns false only when deleting throws. Before any export both paths are null, and
            // Directory.Exists and File.Exists return false for null, so the result is true.
            bool result = false;
            try
            {
                if (Directory.Exists(mExportUserResesPath))
                {
                    ExplorerHelper.DeleteDir(mExportUserResesPath);
                }
                if (File.Exists(mZipFile))
                {
                    ExplorerHelper.DeleteFile(mZipFile);
                }
                result = true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("删除导出书籍后的过程文件(DeleteExportUserResFiles)出错：" + ex.Message);
                result = false;
            }
            return result;
        }
        #endregion
    }
}
