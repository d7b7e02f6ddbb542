/*
 * Loads a textbook's detail from the server and puts its jigsaw image lists in order. Unless the
 * caller says the book is already downloaded, it then fetches thumbnails, either for one chapter
 * or for an ISBN-based picture book, into a folder under the working directory. GetTextbookDetail
 * sends the request, and its completion callback walks the returned sections and passes each image
 * to DownloadCoverImage. That method downloads and converts a thumbnail only when it is not
 * already on disk, then adds an ImageShowModel to BookImagesLst on the current thread's
 * dispatcher. BookImagesLst must be assigned before results arrive, or images are logged as errors
 * and not shown. Failed requests raise NotifyTokenInvalidHandler or show a toast or message box.
 */
using SELMELIO.DataAnalytics;
using SELMELIO.DataAnalytics.Models;
using SELMELIO.Enums;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Common;
using SELMELIO.Utilities;
using SELMELIO.Utilities.Extension;
using Newtonsoft.Json;
using lanvoto.models;
using lanvoto.proxy;
using lanvoto.utility;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace lanvoto.books.ViewModel
{
    /// <summary>
    /// 获取教材书本详细内容
    /// </summary>
    public class BookDetailViewModel : BaseModel
    {
        /// <summary>
        /// Instance field; DownloadCoverImage declares a local variable with the same name and does
        /// not read or set this one.
        /// </summary>
        private TransFileCommonHelper transFiel;

        private string selectImagePath;

        private ObservableCollection<ImageShowModel> mBookImagesLst;

        private BookDetail mBookDetail;

        private Visibility mShowWaitingControl;

        /// <summary>
        /// Starts as true, so bindings report download access until something sets it to false.
        /// </summary>
        private bool isHasDownloadAccess = true;

        /// <summary>
        /// Raised with this instance and EventArgs.Empty when either request reports an invalid
        /// access token; nothing happens if no handler is attached.
        /// </summary>
        public EventHandler NotifyTokenInvalidHandler;

        private string tf;

        private int mAuditState;

        /// <summary>
        /// 图片下载临时路径
        /// </summary>
        private static ConcurrentBag<string> ImageDownloadTempPaths = new ConcurrentBag<string>();

        /// <summary>
        /// Cleared at the start of every GetTextbookDetail completion callback, whatever the
        /// outcome.
        /// </summary>
        internal bool isGetDataBusy;

        private static object GetListLocker = new object();

        /// <summary>
        /// 图书详情
        /// </summary>
        public BookDetail BookDetail
        {
            get { return mBookDetail; }
            set
            {
                mBookDetail = value; 
                // The string must match the property name exactly for WPF bindings to refresh;
                // every setter below follows the same pattern.
                NotifyPropertyChanged("BookDetail");
            }
        }

        public string BookId { get; set; }

        /// <summary>
        /// 选中面饿的路径
        /// </summary>
        public string SelectedImagePath
        {
            get { return selectImagePath; }
            set
            {
                selectImagePath = value;
                NotifyPropertyChanged("SelectedImagePath");
            }
        }

        /// <summary>
        /// 是否有有下载权限
        /// </summary>
        public bool IsHasDownloadAccess
        {
            get { return isHasDownloadAccess; }
            set
            {

                isHasDownloadAccess = value;
                NotifyPropertyChanged("IsHasDownloadAccess");
            }
        }

        /// <summary>
        /// 显示当前状态  等待图标
        /// </summary>
        public Visibility ShowWaitingControl
        {
            get { return mShowWaitingControl; }
            set
            {
                mShowWaitingControl = value;
                NotifyPropertyChanged("ShowWaitingControl");
            }
        }

        /// <summary>
        /// 图片列表
        /// </summary>
        public ObservableCollection<ImageShowModel> BookImagesLst
        {
            get { return mBookImagesLst; }
            set
            {
                mBookImagesLst = value;
                NotifyPropertyChanged("BookImagesLst");
            }
        }

        /// <summary>
        /// Set from the integer text that GetDetailAuditState receives.
        /// </summary>
        public int AuditState
        {
            get { return mAuditState; }
            set
            {
                mAuditState = value;
                NotifyPropertyChanged("AuditState");
            }
        }

        /// <summary>
        /// Requests the detail of textbook id and, on success, stores it in BookDetail. chapter
        /// selects which section's images are fetched; the default 0 picks the section whose
        /// ChapterNumber is 0. isHasDownload true skips all image fetching, so only BookDetail is
        /// set.
        /// </summary>
        internal void GetTextbookDetail(string id, int chapter = 0, bool isHasDownload = false)
        {
            Console.WriteLine($"[特殊分支-执行所有章节图片下载复制-继续-教材完整标识：{DataAnalyticsCenter.IsCompeleteDownload}]");
            Logger.WriteDebugLog<BookDetailViewModel>($"[特殊分支-执行所有章节图片下载复制-继续-教材完整标识：{DataAnalyticsCenter.IsCompeleteDownload}]");

            // When the analytics flag marks the book as fully downloaded, the method returns
            // before any request and leaves ShowWaitingControl and BookDetail unchanged.
            if (DataAnalyticsCenter.IsCompeleteDownload)
            {
                return;
            }

            // Shown at once; WaitingCallback may toggle it while the request runs, and the
            // completion callback hides it in every outcome.
            this.ShowWaitingControl = Visibility.Visible;
            var reqTxtDetail =
                RequestProxy.Get2(
                    new RequestOption<string>
                    {
                        ApiUrl = ApiItfConsts.GetTextBookDetailApi,
                        Arg = id,
                        IsReqCacheFtbTokenValid = true,
                        WaitingCallback = (isWait) =>
                        {
                            this.ShowWaitingControl = isWait ? Visibility.Visible : Visibility.Hidden;

                        },
                        CompletedCallback = (args) =>
                        {
                            this.isGetDataBusy = false;

                            this.ShowWaitingControl = Visibility.Hidden;
                            // Only this branch fills BookDetail. An OK result whose response is a
                            // string falls through to the other branches and ends in the generic
                            // message box unless it also carries a token or file-not-found error.
                            if (args.State == MethodState.OK && !(args.Response is string) && args.Response != "null")
                            {
                                this.BookDetail = args.Response as BookDetail;
                                if (this.BookDetail.sectionList != null)
                                {

                                    // Each section's jigsaw images are sorted by ascending Index,
                                    // so display order follows Index rather than the order the
                                    // server sent; for example, indexes 3, 1, 2 become 1, 2, 3.
                                    foreach (SectionInfo item in this.BookDetail.sectionList)
                                    {
                                        if (item.JigsawImages != null)
                                        {
                                            if (item.JigsawImages.Images != null)
                                            {
                                                item.JigsawImages.Images = item.JigsawImages.Images?.OrderBy(d => d.Index)?.ToList();
                                            }
                                        }
                                        // A non-empty JSON copy takes precedence. If it parses to
                                        // a non-null image list, that sorted list replaces the
                                        // JigsawImages object set above; if it parses to null, the
                                        // existing object stays.
                                        if (!string.IsNullOrEmpty(item.JigsawImagesJson))
                                        {
                                            var images = JsonConvert.DeserializeObject<lanvoto.models.JigsawImages>(item.JigsawImagesJson)?.Images?
                                                .OrderBy(d => d.Index)?.ToList();
                                            if (images != null)
                                            {
                                                item.JigsawImages = new JigsawImages();
                                                item.JigsawImages.Images = images;
                                            }
                                        }
                                    }
                                }

                                Logger.WriteDebugLog<BookDetailViewModel>($"[GetTextbookDetail][isHasDownload = ]{isHasDownload}");    

                                if (!isHasDownload)
                                {
                                    if (this.BookDetail.sectionList != null)
                                    {
                                        // Takes the first section with the requested chapter
                                        // number; if none matches, nothing is downloaded and
                                        // BookImagesLst is left as it was.
                                        var chapterData = this.BookDetail.sectionList.Where(d => d.ChapterNumber == chapter).FirstOrDefault();
                                        if (chapterData != null)
                                        {
                                            // Chapter images are stored in <working
                                            // dir>/<KGetBookPicturePageFmt>/<BookId>/<ChapterNumber>;
                                            // for example, book 12, chapter 3 ends in 12/3.
                                            var basePath = Path.Combine(Directory.GetCurrentDirectory(),
                                            PojoConsts.KGetBookPicturePageFmt,
                                            chapterData.BookId.ToString(),
                                            chapterData.ChapterNumber.ToString());
                                            if (!Directory.Exists(basePath))
                                            {
                                                Directory.CreateDirectory(basePath);
                                            }


                                            Logger.WriteDebugLog<BookDetailViewModel>($"[GetTextbookDetail][{basePath}]");

                                            foreach (var item in chapterData.Children)
                                            {
                                                // Only the file name of the remote thumbnail path is
                                                // kept, so "x/y/p1.jpg" is saved as basePath/p1.jpg.
                                                // Two remote paths ending in the same name map to
                                                // one local file, and the second is treated as
                                                // already downloaded.
                                                var thumbSavePath = Path.Combine(basePath, Path.GetFileName(item.ThumbUrl));
                                                // The remote ThumbUrl is passed as the download url,
                                                // while the model's ThumbUrl holds the local path
                                                // that DownloadCoverImage later uses to skip
                                                // duplicates in BookImagesLst.
                                                this.DownloadCoverImage(new ImageShowModel
                                                {
                                                    ThumbUrl = thumbSavePath,
                                                    BigUrl = item.OriginalPath,
                                                    OriginUrl = item.OriginalPath,
                                                    PCBigUrl = CommonHelper.PCOriginDir + item.OriginalPath
                                                }, thumbSavePath, item.ThumbUrl);
                                                // A child's jigsaw pieces are fetched after the
                                                // child's own image. Because they carry Index,
                                                // DownloadCoverImage builds their PCBigUrl from the
                                                // PCOriginDir-prefixed origin path instead of from
                                                // BigUrl.
                                                if (item.JigsawImages?.Images != null)
                                                {
                                                    foreach (var image in item.JigsawImages.Images)
                                                    {
                                                        thumbSavePath = Path.Combine(basePath, Path.GetFileName(image.ThumbSrc));
                                                        this.DownloadCoverImage(new ImageShowModel
                                                        {
                                                            ThumbUrl = thumbSavePath,
                                                            BigUrl = image.Src,
                                                            OriginUrl = image.OriginSrc,
                                                            PCBigUrl = CommonHelper.PCOriginDir + image.OriginSrc,
                                                            Index = image.Index
                                                        }, thumbSavePath, image.ThumbSrc);
                                                    }
                                                }

                                                Logger.WriteDebugLog<BookDetailViewModel>($"[GetTextbookDetail][DownloadCoverImage!]");
                                            }
                                        }
                                    }
                                    else if (this.BookDetail.isbn != null)
                                    {
                                        // When the book has no sections, an ISBN book keeps
                                        // everything in one folder keyed by isbn.BookId, with no
                                        // chapter subfolder. Picture pages are fetched first, then
                                        // the study image, then the training books.
                                        var basePath = Path.Combine(Directory.GetCurrentDirectory(),
                                        PojoConsts.KGetBookPicturePageFmt,
                                        this.BookDetail.isbn.BookId.ToString());
                                        if (!Directory.Exists(basePath))
                                        {
                                            Directory.CreateDirectory(basePath);
                                        }

                                        foreach (var item in this.BookDetail.pictureBook)
                                        {
                                            var thumbSavePath = Path.Combine(basePath, Path.GetFileName(item.ThumbUrl));
                                            this.DownloadCoverImage(new ImageShowModel
                                            {
                                                ThumbUrl = thumbSavePath,
                                                BigUrl = item.OriginalPath,
                                                OriginUrl = item.OriginalPath,
                                                PCBigUrl = CommonHelper.PCOriginDir + item.OriginalPath
                                            }, thumbSavePath, item.ThumbUrl);
                                        }
                                        // Training content is optional; without Train, only the
                                        // picture pages are fetched.
                                        if (this.BookDetail.isbn?.Train != null)
                                        {
                                            if (this.BookDetail.isbn.Train.StudyImage != null)
                                            {
                                                var thumbSavePath = Path.Combine(basePath, Path.GetFileName(this.BookDetail.isbn.Train.StudyImage.ThumbSrc));
                                                this.DownloadCoverImage(new ImageShowModel
                                                {
                                                    ThumbUrl = thumbSavePath,
                                                    BigUrl = this.BookDetail.isbn.Train.StudyImage.Src,
                                                    OriginUrl = this.BookDetail.isbn.Train.StudyImage.OriginSrc,
                                                    PCBigUrl = CommonHelper.PCOriginDir + this.BookDetail.isbn.Train.StudyImage.OriginSrc
                                                }, thumbSavePath, this.BookDetail.isbn.Train.StudyImage.ThumbSrc);
                                            }
                                            foreach (var item in this.BookDetail.isbn.Train.Books)
                                            {
                                                // Training books get their local name from FileName
                                                // but are downloaded from DownloadFile, which also
                                                // becomes BigUrl and OriginUrl.
                                                var thumbSavePath = Path.Combine(basePath, Path.GetFileName(item.FileName));
                                                this.DownloadCoverImage(new ImageShowModel
                                                {
                                                    ThumbUrl = thumbSavePath,
                                                    BigUrl = item.DownloadFile,
                                                    OriginUrl = item.DownloadFile,
                                                    PCBigUrl = CommonHelper.PCOriginDir + item.DownloadFile
                                                }, thumbSavePath, item.DownloadFile);
                                            }
                                        }
                                    }
                                }

                            }
                            else if (args.IsAccesTokenInvalid)//令牌失效
                            {
                                if (this.NotifyTokenInvalidHandler != null)
                                {
                                    this.NotifyTokenInvalidHandler(this, EventArgs.Empty);
                                }
                            }
                            else if (args.ErrorCode == StatusCodes.FileNotFound)
                            {
                                //资源文件失效
                                SELMELIO.ToastNotification.Toast
                                    .MsgHandler((t) => t
                                    .ShowMessage(LanguageSettingHelper.CurrentWords.TextBookFileInvalid));
                            }
                            else
                            {
                                // Reached for any other failure, including non-OK states that
                                // carry neither a token error nor a file-not-found error.
                                System.Windows.MessageBox.Show(CommonHelper.CustomMessageBoxContent, LanguageSettingHelper.CurrentWords.DownloadTextbook,
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    });
        }

        /// <summary>
        /// 获取详情状态
        /// </summary>
        private void GetDetailAuditState(string id)
        {
            // Uses RequestProxy.Get rather than Get2. The response text is parsed as an integer
            // into AuditState; for example, "2" gives 2. Unlike GetTextbookDetail, a missing
            // resource here is reported with a message box instead of a toast.
            var reqTxtDetail =
                RequestProxy.Get(
                    new RequestOption<string>
                    {
                        ApiUrl = ApiItfConsts.GetListAuditTextBookCd,
                        Arg = id,
                        IsReqCacheFtbTokenValid = true,
                        WaitingCallback = (isWait) =>
                        {
                            this.ShowWaitingControl = isWait ? Visibility.Visible : Visibility.Hidden;

                        },
                        CompletedCallback = (args) =>
                        {
                            this.ShowWaitingControl = Visibility.Hidden;
                            if (args.State == MethodState.OK)
                            {
                                var response = args.Response as string;
                                Logger.WriteInformationLog<BookDetailViewModel>($"GetDetailAuditState = {response}");
                                this.AuditState = int.Parse(response);
                            }
                            else if (args.IsAccesTokenInvalid)//令牌失效
                            {
                                if (this.NotifyTokenInvalidHandler != null)
                                {
                                    this.NotifyTokenInvalidHandler(this, EventArgs.Empty);
                                }
                            }
                            else if (args.ErrorCode == StatusCodes.FileNotFound)
                            {
                                //资源文件失效
                                System.Windows.MessageBox.Show(LanguageSettingHelper.CurrentWords.TextBookFileInvalid,
                                    LanguageSettingHelper.CurrentWords.DownloadTextbook,
                                   MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                            {
                                System.Windows.MessageBox.Show(CommonHelper.CustomMessageBoxContent,
                                    LanguageSettingHelper.CurrentWords.DownloadTextbook,
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    });
        }

        /// <summary>
        /// 下载封面图片
        /// </summary>
        private void DownloadCoverImage(ImageShowModel imageShowModel, string thumbSavePath, string url)
        {
            // Downloads url only when thumbSavePath is missing and converts the download into the
            // thumbnail. Then, whether the thumbnail was just made or already existed, it adds
            // imageShowModel to BookImagesLst. It returns without adding anything if the transfer
            // is incomplete or the conversion fails.
            Logger.WriteInformationLog<BookDetailViewModel>($"[DownloadCoverImage Begin][url = {url}]");

            if (!File.Exists(thumbSavePath))
            {
                Logger.WriteInformationLog<BookDetailViewModel>($"[DownloadCoverImage Download][url = {url}]");

                // A new helper for each call resolves url against FileHostAddress on the remote
                // side and the working directory on the local side, using the shared HttpProClient
                // and the global file access token.
                TransFileCommonHelper transFiel = new TransFileCommonHelper();
                transFiel.FileRelativePath = url;
                transFiel.HttpProClient = HttpProClient;
                transFiel.RemotePathPrefix = RequestProxy.FileHostAddress;
                transFiel.LocalObjectPathPrefix = Directory.GetCurrentDirectory();
                TransferResult transferResult;
                transFiel.TransferFile(SELMELIO.Logs.GlobalTokenHelper.FileAccessToken, TransferType.Download, out transferResult, GlobalAccessMemoryHelper.Device);

                Logger.WriteInformationLog<BookDetailViewModel>($"[DownloadCoverImage Finished][{ transferResult.IsCompleted}][{url}]");

                // An incomplete transfer leaves no thumbnail on disk, so a later call for the same
                // image tries the download again.
                if (!transferResult.IsCompleted)
                {
                    return;
                }

                // Creates the thumbnail folder if it is missing; CreateDirectory does nothing when
                // the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(thumbSavePath));

                // The downloaded file is the source for a separate thumbnail at thumbSavePath. On
                // success, the downloaded path is recorded in the static ImageDownloadTempPaths
                // bag, which all instances share and which accepts additions from any thread.
                if (SELMELIO.Utilities.ImageUtil.CreateBigCoverImage(transferResult.FilePath, thumbSavePath))
                {
                    ImageDownloadTempPaths.Add(transferResult.FilePath);
                }
                else
                {
                    return;
                }
            }
            else
            {
                Logger.WriteInformationLog<BookDetailViewModel>($"[DownloadCoverImage File.Exists]{thumbSavePath}");
            }
            // Skips the list update once the dispatcher has begun shutting down, for example while
            // the application exits.
            if (Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
                return;
            }

            Console.WriteLine($"当前调度线程【id：{ Dispatcher.CurrentDispatcher.Thread.ManagedThreadId}】");

            // Invoke runs the update synchronously on the current thread's dispatcher, so this
            // method returns only after the model has been handled.
            Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
            {
                if (this.BookImagesLst != null)
                {
                    // Skips duplicates by local thumbnail path, so a repeated call for an image
                    // already in the list adds nothing and leaves the earlier model's PCBigUrl
                    // unchanged.
                    if (this.BookImagesLst.Where(pt => pt.ThumbUrl == imageShowModel.ThumbUrl).Count() == 0)
                    {
                        // PCBigUrl becomes a path under the working directory's picture folder.
                        // Indexed jigsaw images build it from the PCOriginDir-prefixed value; all
                        // others build it from BigUrl, which overwrites the value set when the
                        // model was created.
                        if (imageShowModel.Index.HasValue)
                        {
                            imageShowModel.PCBigUrl = Path.Combine(Directory.GetCurrentDirectory(), PojoConsts.KGetBookPicturePageFmt, imageShowModel.PCBigUrl);
                        }
                        else
                        {
                            imageShowModel.PCBigUrl = Path.Combine(Directory.GetCurrentDirectory(), PojoConsts.KGetBookPicturePageFmt, imageShowModel.BigUrl);
                        }
                        // Leading backslashes, then leading slashes, are trimmed from the combined
                        // path before the model goes into the bound list.
                        imageShowModel.PCBigUrl = imageShowModel.PCBigUrl.TrimStart('\\').TrimStart('/');
                        this.BookImagesLst.Add(imageShowModel);
                    }
                }
                else
                {
                    Logger.WriteErrorLog<BookDetailViewModel>($"[DownloadCoverImage BookImagesLst Invalid]{thumbSavePath}");
                }
            }));
        }
    }
}
