/*
 * Caches a user's activated textbooks and their chapter tree into the local database.
 * CacheTextBookInfo only posts the request to an in-memory dataflow queue, and the queue runs
 * InternalCacheTextBookInfo on each request in turn. That method makes sure a server user row
 * exists, then fetches the activated-book list over HTTP with the login token and guid
 * (GetActivatedBooks). For each book it stores a textbook row, downloads the book's directory JSON
 * and walks its three levels, inserting one chapter row per third-level entry. GetTextBookName
 * later reads a stored textbook's name back from the database.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.Utilities;
using lanvoto.models;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks.Dataflow;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 教材信息数据处理类
    /// </summary>
    public class TextBookInfoDataHelper
    {
        /// <summary>
        /// Lazy&lt;T&gt; with no factory builds the instance through the public parameterless
        /// constructor on first access, and its default mode is thread-safe; the constructor stays
        /// public, so other instances can exist, each with its own queue.
        /// </summary>
        private static readonly Lazy<TextBookInfoDataHelper> singleton = new Lazy<TextBookInfoDataHelper>();
        public static TextBookInfoDataHelper Instance { get { return singleton.Value; } }

        /// <summary>
        /// 更新文件队列
        /// </summary>
        private ActionBlock<ActivatedBookModel> mCacheBookInfoQueue;
        /// <summary>
        /// 更新文件线程
        /// </summary>
        private BackgroundWorker mWorkerUpdate;
        /// <summary>
        /// Json 助手类
        /// </summary>
        private JsonHelper mJsHelper;

        /// <summary>
        /// Creates the JSON helper and the caching queue; no worker thread is started here, because
        /// the ActionBlock runs its delegate on the thread pool when items arrive.
        /// </summary>
        public TextBookInfoDataHelper()
        {
            mJsHelper = new JsonHelper();
            // With default dataflow options the ActionBlock handles one item at a time, so cache
            // requests are processed one after another in the order they were posted.
            mCacheBookInfoQueue = new ActionBlock<ActivatedBookModel>(new Action<ActivatedBookModel>(InternalCacheTextBookInfo));
        }

        /// <summary>
        /// 创建教材信息缓存  异步模式 数据放在 内存数据队列中  
        /// </summary>
        /// <param name="bookInfo">教材信息</param>
        /// <param name="pageSize">文件大小,暂时不需要传递</param>
        public void CacheTextBookInfo(ActivatedBookModel bookInfo, int pageSize = 0)
        {
            // Post only enqueues and returns at once; the caller gets no result or error from the
            // caching work that follows.
            mCacheBookInfoQueue.Post(bookInfo);
        }

        /// <summary>
        /// 创建教材信息缓存 
        /// </summary>
        /// <param name="bookInfo"></param>
        private void InternalCacheTextBookInfo(ActivatedBookModel bookInfo)
        {
            long userId = 0;
            // A missing or non-numeric UserID leaves userId at 0, and the early return then skips
            // the whole request without logging anything.
            long.TryParse(bookInfo.UserID, out userId);
            if (userId == 0)
            {
                return;
            }

            ///检查 用户是不是已经存在了  如果不存在 创建一个用户
            var user = DBBLL.GetServerUser(userId);
            if (user == null)
            {               
                var serverUser = new UserInfoModel()
                {
                    UserId = userId
                };
                DBBLL.AddServerUser(serverUser);
            } 

            //////////////计算存储的文件大小：////////////
            long totalFileSize = 0;
            try
            {
                //=====获取已激活教材，缓存于本地=====            
                var userId2 = bookInfo.UserID;
                // Blocking web call; if it throws or returns unparsable text, the catch below logs
                // the message and no book is cached.
                var bookResult = GetActivatedBooks(userId2);
                // A null result or an empty data list means nothing is stored for this user.
                if (bookResult != null && bookResult.data.Count > 0)
                {
                    foreach (var book in bookResult.data)
                    {
                        var serverBookInfo = new TextBookInfoModel();
                        // long.Parse throws on a non-numeric BookID, which ends the loop through
                        // the catch block, so later books in the list are not processed.
                        serverBookInfo.BookId = long.Parse(book.BookID);
                        serverBookInfo.BookName = book.BookName;
                        serverBookInfo.ActivationCode = bookResult.activationCode;
                        serverBookInfo.TeacherUid = userId;
                        serverBookInfo.CreateTime = DateTime.Now;
                        // The attachment folder is named "{UserID}_{BookID}" under the application
                        // path; for example user "42" and book "1001" give "42_1001".
                        string attachPath = string.Format("{0}_{1}", userId2, book.BookID);
                        string attachPathAbsolute = Path.Combine(GlobalData.GetAppPath(), attachPath);
                        serverBookInfo.AttachPath = attachPathAbsolute;
                        // The textbook row is added before its directory is downloaded, so it
                        // remains even if the download or parsing below fails.
                        DBBLL.AddTextBookInfo(serverBookInfo);
                        string json;
                        using (var httpClient = new HttpClient())
                        {
                            httpClient.DefaultRequestHeaders.Accept.Clear();
                            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                            //获取每一册书的目录结构
                            using (var response = httpClient.GetAsync(book.BookInfoUrl).Result)
                            {
                                var content = response.Content;
                                //把内容读取为Json对象
                                json = content.ReadAsStringAsync().Result;
                            }
                        }
                        // Strips surrounding brackets so a one-element JSON array such as
                        // "[{...}]" becomes "{...}" and can be deserialized as a single
                        // TextBookDirModel.
                        json = json.TrimStart('[').TrimEnd(']');
                        var bookDir = mJsHelper.DeserializeJson<TextBookDirModel>(json);
                        //第1级目录（如 上册）
                        foreach (var firstTB in bookDir.tBook)
                        {
                            //第2级目录（如 第1单元）
                            var chapter2 = firstTB.tChildren.ToList();
                            for (int i = 0; i < chapter2.Count; i++)
                            {
                                //获取第二级chapter
                                var chapter = chapter2[i];
                                string chapterName = chapter.tLabel.Replace("/", "-");
                                //获取path
                                string path;
                                // Only the first second-level chapter derives its path from the
                                // first-level id; every other chapter uses its own tUrl.
                                if (i == 0)
                                {
                                    if (!string.IsNullOrWhiteSpace(firstTB.tId))
                                    {
                                        // Drops the first seven characters of the first-level id
                                        // and keeps the rest as the page name to match.
                                        var secId = firstTB.tId.Substring(7);
                                        var srv = Package.Info.BookServer + "htmlx/";
                                        // The pattern is the module name followed by nine
                                        // hyphen-separated alphanumeric groups and ".html"; when
                                        // it matches, the id is rebuilt from those groups.
                                        var ma = Regex.Match(secId, Path.Combine(Package.Info.NoCodeModuleName, @"(?<firstName>[0-9a-zA-Z]*)-(?<secondName>[0-9a-zA-Z]*)-(?<thirdName>[0-9a-zA-Z]*)-(?<rank>[0-9a-zA-Z]*)-(?<version>[^>]*?)(?<fourthName>[0-9a-zA-Z]*)-(?<fifthName>[0-9a-zA-Z]*)-(?<sixthName>[0-9a-zA-Z]*)-(?<seventhName>[0-9a-zA-Z]*)" + @"\.html"));
                                        if (ma.Success)
                                        {
                                            //文件地址拼接合成
                                            var ffristName = ma.Groups["firstName"].Value;
                                            var secondName = ma.Groups["secondName"].Value;
                                            var thirdName = ma.Groups["thirdName"].Value;
                                            var rank = ma.Groups["rank"].Value;
                                            var version = ma.Groups["version"].Value;
                                            var fourthName = ma.Groups["fourthName"].Value;
                                            var fifthName = ma.Groups["fifthName"].Value.Substring(0, 3);
                                            var sixthName = ma.Groups["sixthName"].Value;
                                            var seventhName = ma.Groups["seventhName"].Value.Substring(0, 3);
                                            // The rebuilt name keeps only the first three
                                            // characters of the fifth and seventh groups and joins
                                            // all groups with hyphens again, without the ".html"
                                            // suffix.
                                            secId = Package.Info.NoCodeModuleName + ffristName + "-" + secondName + "-" + thirdName + "-" + rank + "-" + version + "-" + fourthName + "-" + fifthName + "-" + sixthName + "-" + seventhName;
                                        }
                                        // When the regex does not match, the trimmed id is used
                                        // unchanged after the "htmlx/" server prefix.
                                        path = srv + secId;
                                    }
                                    else
                                    {
                                        // With no first-level id the first chapter gets an empty
                                        // path.
                                        path = string.Empty;
                                    }
                                }
                                else
                                {
                                    path = chapter.tUrl;
                                }
                                string[] firstPart = null;
                                long bookId = 0;
                                // bookId stays 0 and firstPart stays null when the first-level id
                                // is blank; the prefix comparison further down is then skipped.
                                if (!string.IsNullOrWhiteSpace(firstTB.tId))
                                {
                                    //截取一级目录的数据
                                    firstPart = firstTB.tId.Split('x');
                                    // The first-level id is split on 'x' and its second piece
                                    // becomes the book id; for example "abcx123" gives the prefix
                                    // "abc" and bookId 123.
                                    bookId = Convert.ToInt64(firstPart[1]);

                                }
                                //第三级目录
                                for (int j = 0; j < chapter.tChildren.Count; j++)
                                {
                                    var theBook = chapter.tChildren[j];
                                    //截取二级目录的数据
                                    var secondPart = theBook.tId.Split('x');
                                    // Pieces are compared only when the third-level id itself
                                    // contains an 'x' and the first-level id was split.
                                    if (secondPart.Length > 1 && firstPart != null)
                                    {
                                        if (secondPart[0] == firstPart[0])
                                        {
                                            // An equal prefix is replaced by an empty string, so
                                            // TryParse below fails and chapterId becomes 0.
                                            secondPart[0] = secondPart[0].Replace(firstPart[0], "");
                                        }
                                    }
                                    long chapterId = 0;
                                    long.TryParse(secondPart[0], out chapterId);

                                    //拼接第二级章节id和第三级章节id
                                    long secChapterId = 0;
                                    // Skips the first seven characters of the second-level id and
                                    // parses the rest; any parse failure leaves 0.
                                    long.TryParse(chapter.tId.Substring(7), out secChapterId); //截取字符串的后半段弄成Int
                                    // The id is a string concatenation, not a sum: secChapterId 12
                                    // and chapterId 5 give 125, and two zeros give "00", which is
                                    // 0.
                                    var threeChapterId = long.Parse(secChapterId.ToString() + chapterId.ToString());
                                    // ExecuteSqlCommand turns the {n} placeholders into
                                    // parameters; the NOT EXISTS guard makes the insert a no-op
                                    // when a row with the same ChapterId and PersonalBookId
                                    // already exists, so rerunning the cache does not duplicate
                                    // chapters.
                                    string sqlModel = @"insert into chapterModel (PersonalBookId,CreateTime,[ChapterId],[ChapterName],[Path],[TaskUid],[TotalSize],[ParentId],[Preserve]) select {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, '0' where not exists(select * from chapterModel where ChapterId={2} and PersonalBookId={0})";
                                    sqlModel = sqlModel + '\n';
                                    {
                                        var db = new scdDatabaseEntities();
                                        // Inside each second-level chapter, the first third-level
                                        // entry (j == 0) gets the path computed above and later
                                        // entries get their own tUrl.
                                        var val = db.Database.ExecuteSqlCommand(sqlModel,
                                            bookId,
                                            DateTime.Now.ToString(),
                                            threeChapterId,
                                            chapterName,
                                            0 == j ? path : theBook.tUrl,
                                            firstTB.tId,
                                            totalFileSize.ToString(),
                                            threeChapterId.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception logs only its message and abandons the remaining books and
                // chapters; rows already inserted are kept.
                Package.Info.Log.W("InternalCacheTextBookInfo:" + ex.Message);
                return;
            }
        }

        /// <summary>
        /// 获取用户已激活的课本
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <returns>已激活的课本</returns>
        private ActivatedBookResult GetActivatedBooks(string userId)
        {
            ActivatedBookResult books = null;
            // The user id is inserted into the query string without URL encoding.
            string url = "{0}/a/getActivateBook?userId={1}";
            url = string.Format(url, GlobalData.DTPServer, userId);
            using (var wc = new WebClient())
            {
                // The token and guid headers come from the current login data and authenticate the
                // request.
                wc.Headers.Add("token", GlobalData.data.Default.mmLoginToken);
                wc.Headers.Add("guid", GlobalData.data.Default.mLoginGUID);
                string result = wc.DownloadString(url);
                // Returns whatever the JSON helper produces; exceptions from the download
                // propagate to the caller.
                books = mJsHelper.DeserializeJson<ActivatedBookResult>(result);
            }

            return books;
        }

        /// <summary>
        /// 获取教材名称
        /// </summary>
        /// <param name="bookId">皮影教材ID</param>
        /// <returns>教材名称</returns>
        public string GetTextBookName(string bookId)
        {
            // Returns null when no textbook row exists for the given id.
            string bookName = null;
            var sbookDir = DBBLL.GetTextBookInfo(bookId);
            if (sbookDir != null)
                bookName = sbookDir.BookName;
            return bookName;
        }
    }

}
