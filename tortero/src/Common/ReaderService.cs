using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.SelvaRa.PackPorts;
using SELMELIO.Utilities;
using lanvoto.books.ViewModel;
using lanvoto.models;
using lanvoto.sdkContext;
using IxneRix.action;
using IxneRix.Common;
using IxneRix.WeldedexApplication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxneRix.Common
{
    public class ReaderService
    {
        public static OpenBookParams LastConfig;
        // 不经 App.Logger：管道服务不依赖 WPF 的 App 类
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();
        //导出 异步回调事件
        public event Action<string, int> PackBookProgress;
        //下载 异步回调事件
        public event Action<string, int> DownloadBookProgress;
        //导入 异步回调事件
        public event Action<string, int> ImportProgress;
        bool IsExport = false;
        AuditingStoreService auditingStoreService = new AuditingStoreService();
        public string SavePath
        {
            get;
            set;
        }

        public string ImportBookId = string.Empty;
        public static OpenBookParams ParseParam(string param)
        {
            var arr = param.Split('/');
            OpenBookParams openBookParams = new OpenBookParams();
            openBookParams.BOOK_ID = arr[2];
            openBookParams.USER_ID = arr[3];
            openBookParams.RESOURCE_ID = arr[4];
            openBookParams.ENV = arr[5];
            openBookParams.USER_ID_WELDEDEX = arr[6];
            openBookParams.CLIENT_ID = arr[7];
            if (arr.Count() == 9)
            {
                openBookParams.PAGE_NUMBER = Convert.ToInt32(arr[8]);
            }
            LastConfig = openBookParams;
            return openBookParams;
        }
        /// <summary>
        /// 查询书本大小
        /// </summary>
        /// <param name="bookID"></param>
        public OffLineLantevanMessage GetBookInfo(string bookID)
        {
            OffLineLantevanMessage offLineLantevanMessage = new OffLineLantevanMessage();
            var result = new List<TextbookCenterModel>();
            var json = string.Empty;
            try
            {
                json = SDKContext.Instance.GetTextbookList("", "", "", "", 1, 500, 1, "");
                if (string.IsNullOrEmpty(json))
                {
                    throw new Exception("获取教材列表失败：服务器返回数据为空");
                }
                var bookInfos = JsonHelper.Instance.JsonsDeserialize<QueryRootobject>(json);
                if (bookInfos != null)
                {
                    if(bookInfos.ErrorMsg != "success")
                    {
                        throw new Exception("获取教材列表失败：" + bookInfos.ErrorMsg);
                    }
                    long bookSize = 0;
                    long resSize = 0;
                    foreach (var book in bookInfos.Data.BookList)
                    {

                        TextbookCenterModel textbook = new TextbookCenterModel();
                        long.TryParse(book.Detail.BookSize, out bookSize);
                        textbook.BookSize = bookSize;
                        bookSize = 0;
                        long.TryParse(book.Detail.ResSize, out resSize);
                        textbook.ResSize = resSize;
                        textbook.Content = book.Detail.Series;
                        textbook.ED = book.Detail.Edition;
                        textbook.Series = book.Detail.Series;
                        textbook.ID = book.ID;
                        textbook.SubHeading = string.IsNullOrEmpty(book.Detail.SubHeading) ? "" : book.Detail.SubHeading;
                        textbook.ModifyTime = book.Detail.PubTime;
                        //拼接名称-- 小学 + 八年级 + 下册 + 初中教材
                        textbook.Name = book.Detail.RkxdName + book.Detail.ZxxkcName + book.Detail.FasciculeName + book.Detail.Edition;
                        // 是否有下载权限
                        textbook.IsHasDownloadAccess = book.Detail.Show == 1 ? true : false;
                        textbook.Show = book.Detail.Show;
                        textbook.IsHasDownload = true;
                        result.Add(textbook);
                    }
                    var book1 = result.FirstOrDefault(book => book.ID == bookID);
                    if (book1 != null)
                    {
                        offLineLantevanMessage.BookName = book1.Name;
                        offLineLantevanMessage.BookSize = book1.ResSize;
                        if (offLineLantevanMessage.BookSize <= 0)
                        {
                            offLineLantevanMessage.BookSize = book1.BookSize;
                        }
                    }
                    else
                    {
                        offLineLantevanMessage.ErrorMsg = "没有获取到课本信息";
                    }
                }
                else
                {
                    offLineLantevanMessage.ErrorMsg = "获取教材列表失败：获取缓存或缓存数据失败";
                }


            }
            catch (Exception ex)
            {
                auditingStoreService.SaveAsync("", "获取教材列表失败", ex, "");
                offLineLantevanMessage.ErrorMsg = ex.Message;
            }

            return offLineLantevanMessage;
        }

        /// <summary>
        /// 获取导出书本大小
        /// </summary>
        /// <param name="bookID"></param>
        /// <returns></returns>
        public long GetExportBookSize(string bookID)
        {
            var bookModel = GetLocalbookInfo(bookID);
            return SDKContext.Instance.GetExportBookSize(bookModel);
        }
        /// <summary>
        /// 下载进度回调函数
        /// </summary>
        /// <param name="transmodel"></param>
        public void DownloadProgressCallBack(TransferTextbookModel transmodel)
        {
            //任务队列回调
            this.DownloadBookProgress?.Invoke(transmodel.TextBookId, transmodel.TransProgress);
            if (transmodel.TransProgress == 100 && IsExport)
            {
                IsExport = false;
                Task.Factory.StartNew(() =>
                {
                    ExportBook(transmodel, SavePath);
                });
            }
        }

        public TransferTextbookModel GetLocalbookInfo(string bookId)
        {
            RunManager.Instance.ReloadMyTextBooks();
            TransferTextbookModel bookModel = RunManager.Instance.MyTextbookList.FirstOrDefault(p => p.TextBookId == bookId);
            return bookModel;
        }
        /// <summary>
        /// 导出教材
        /// </summary>
        /// <param name="bookModel"></param>
        /// <param name="destPath"></param>
        public bool ExportBook(TransferTextbookModel bookModel, string destPath)
        {
            try
            {
                if (bookModel == null || string.IsNullOrEmpty(bookModel.ID) || string.IsNullOrEmpty(destPath))
                {
                    Exception paramException = new Exception("参数错误: bookId " + (bookModel?.ID) + ", save Path:" + destPath + " ");
                    throw paramException;
                }
                lanvoto.transfer.Common.CancelExportBook isCancel = (string bookId) => { return false; };
                var result = SDKContext.Instance.ExportBook(bookModel,
                    destPath,
                    this.PackProgressCallBack,
                    isCancel);
                return result;
            }
            catch (Exception ex)
            {
                auditingStoreService.SaveAsync(destPath??"", "导出教材", ex, "");
            }
            return false;
        }

        /// <summary>
        /// 导出包进度回调
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="nValue"></param>
        public void PackProgressCallBack(string bookId, int nValue)
        {
            //任务队列回调
            this.PackBookProgress?.Invoke(bookId, nValue);
        }

        /// <summary>
        /// 下载教材并且导出
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="savepath"></param>
        /// <param name="downType"></param>
        public bool DownloadAndExport(string bookId, string savepath, int downType, ChaptersModelList chaptersTree = null)
        {
            bool result = false;
            try
            {
                //更新最新的数据
                RunManager.Instance.ReloadMyTextBooks();
                //书架上下载完的才直接导出，没下完的先下载
                TransferTextbookModel book = RunManager.Instance.MyTextbookList.FirstOrDefault(p => p.ID == bookId && p.TransProgress >= 100);
                if (book != null)
                {
                    result = ExportBook(book, savepath);
                }
                else
                {
                    SavePath = savepath;
                    IsExport = true;
                    result = SDKContext.Instance.AddNewDownloadTask(bookId, downType, chaptersTree, isPart:true );
                }
            }
            catch (Exception ex)
            {
                result = false;
                auditingStoreService.SaveAsync($"bookId:{bookId}, savePath:{savepath}, downType:{downType}", "导出教材", ex, "");
            }
            return result;
        }

        /// <summary>
        /// 导入课本
        /// </summary>
        /// <param name="bookId"></param>
        /// <param name="importPath"></param>
        public void InportBook(string importPath, string bookId)
        {
            string[] bookPath = { importPath };
            try
            {
                ImportBookId = bookId;
                RunManager.Instance.ReloadMyTextBooks();
                var localBook = RunManager.Instance.MyTextbookList.FirstOrDefault(book => book.ID == bookId);
                if (localBook != null)
                {
                    ImportProgress?.Invoke(bookId, 100); //当教材已存在时 调用进度事件
                    return;
                }
                // 进度按本次导入的教材ID回报（同时导入两本时不混）
                SDKContext.Instance.InportBook(bookPath, null, showQuestionCallBack, null, null, value => processValeCallBack(bookId, value));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                auditingStoreService.SaveAsync("导入教材失败", importPath + ", " + bookId, ex, "");
                // 进度事件 -1 为错误
                ImportProgress?.Invoke(bookId, -1);
            }

        }

        bool showQuestionCallBack(string message)
        {
            return false;
        }

        void processValeCallBack(string bookId, double value)
        {
            ImportProgress?.Invoke(bookId, (int)(value * 100));
        }

    }
}
