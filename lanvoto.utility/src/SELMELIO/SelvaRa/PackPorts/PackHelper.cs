/*
 * Gathers the file handling for book packages: fixed JSON file names, paths under the package
 * folder, wrappers for encryption and zip, JSON read and write, packing a file selection, and
 * building book, bookmark, resource, answer and chapter models from the unpacked JSON. The path
 * constructor fixes mPackDir, which the path properties and model readers combine with fixed
 * names. Progress from both the encryptor and the zip helper is forwarded through the same two
 * events. The model readers go through GetLantevanPointReadInfoByJsonFile, which yields default(T)
 * when a file is missing, and each reader turns that into null or an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SELMELIO.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SELMELIO.Data;
using SELMELIO.Data.DataModels;
using SELMELIO.Models;

namespace SELMELIO.SelvaRa.PackPorts
{
    /// <summary>
    /// 教材资源包辅助操作类
    /// </summary>
    public class PackHelper
    {
        #region 属性
        /// <summary>
        /// BookModel的json文件名
        /// </summary>
        public readonly string BookJson = "book.json";

        /// <summary>
        /// BookState的json文件名
        /// </summary>
        public readonly string BookStateJson = "bookState.json";

        /// <summary>
        /// Chapters的json文件名
        /// </summary>
        public readonly string ChaptersJson = "chapters.json";

        /// <summary>
        /// ChaptersState的json文件名
        /// </summary>
        public readonly string ChaptersStateJson = "chaptersState.json";

        /// <summary>
        /// PageAnswerRes的json文件名
        /// </summary>
        public readonly string PageAnswerResJson = "pageAnswerRes.json";

        /// <summary>
        /// Resources的json文件名
        /// </summary>
        public readonly string ResourcesJson = "resources.json";
        /// <summary>
        /// Read from the unpacked root by the private-resource import, which uses only this name.
        /// </summary>
        public readonly string UserResourcesJson = "userresource.json";
        /// <summary>
        /// Bookmark list read by GetPackUserBookMarkInfo; a missing file yields an empty list
        /// there.
        /// </summary>
        public readonly string UserBookMarkJson = "userBookMark.json";
        #endregion

        #region 变量
        /// <summary>
        /// 加密器
        /// </summary>
        private EncryptorHelper mCryptorOper;
        /// <summary>
        /// Zip与解压器
        /// </summary>
        private ZipHelper mZipOper;
        #endregion

        #region 构造
        /// <summary>
        /// 构造函数
        /// </summary>
        public PackHelper()
        {
            this.mCryptorOper = new EncryptorHelper();
            // The encryptor and the zip helper feed the same forwarding handlers, so subscribers
            // to ZipProgressEvent and UnZipProgressEvent see progress from decryption as well as
            // from unzipping.
            mCryptorOper.ZipProgressEvent += MZipOper_ZipProgressEvent;
            mCryptorOper.UnZipProgressEvent += MZipOper_UnZipProgressEvent;
            
            this.mZipOper = new ZipHelper();
            mZipOper.ZipProgressEvent += new ZipProgressHandle(MZipOper_ZipProgressEvent);
            mZipOper.UnZipProgressEvent += new UnZipProgressHandle(MZipOper_UnZipProgressEvent);
        }

        /// <summary>
        /// 包内容所在的文件夹 (构造时给出的文件夹, 或给出的文件所在的文件夹)
        /// </summary>
        private readonly string mPackDir = string.Empty;

        /// <summary>
        /// 构造函数: path 为解包后的文件夹或其中的一个文件
        /// </summary>
        public PackHelper(string path) : this()
        {
            // An existing directory is used as it is; anything else, including a file path,
            // resolves to its parent, so X\book.json gives X. The constructor chains to the
            // parameterless one, so the helpers and the event forwarding are set up as well.
            mPackDir = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
        }

        #endregion

        #region 包内的文件
        /// <summary>
        /// 标识包 (教材与用户) 的json文件名
        /// </summary>
        public string ToolJsonFName { get { return BookJson; } }
        public string BookStateJsonFileName { get { return BookStateJson; } }
        /// <summary>
        /// These combine mPackDir with fixed names and do not check whether the target exists.
        /// </summary>
        public string BookStateJsonFile { get { return Path.Combine(mPackDir, BookStateJson); } }
        public string BookrDirList { get { return Path.Combine(mPackDir, "bookdir"); } }
        public string Controls_answerdataJsonStr { get { return Path.Combine(mPackDir, "answerdata"); } }
        public string Controls_answerdataJsonStr1 { get { return Path.Combine(mPackDir, "answerdata1"); } }
        public string CoverPicPath { get { return Path.Combine(mPackDir, "cover.png"); } }
        public string DictTbZipPath { get { return Path.Combine(mPackDir, "dict", "all", "data.zip"); } }
        public string AnswerTbZipPath { get { return Path.Combine(mPackDir, "answer", "data.json"); } }
        public string Controls_SoundCopyPath { get { return Path.Combine(mPackDir, "sounds"); } }
        public string Controls_AppsDir { get { return Path.Combine(mPackDir, "apps"); } }
        #endregion

        #region 事件
        /// <summary>
        /// 压缩进度回调
        /// </summary>
        public event ZipProgressHandle ZipProgressEvent;
        /// <summary>
        /// 解压缩进度回调
        /// </summary>
        public event UnZipProgressHandle UnZipProgressEvent;
        #endregion

        #region 压缩解压缩回调方法
        /// <summary>
        /// 压缩进度
        /// </summary>
        /// <param name="currentIndex"></param>
        /// <param name="sumCount"></param>
        private void MZipOper_ZipProgressEvent(int currentIndex, int sumCount)
        {
            // The null check avoids a NullReferenceException when nobody has subscribed; the
            // progress is then simply dropped.
            if (ZipProgressEvent != null)
            {
                ZipProgressEvent(currentIndex, sumCount);
            }
        }
        /// <summary>
        /// 解压缩进度
        /// </summary>
        /// <param name="currentByte"></param>
        /// <param name="sumCountByte"></param>
        private void MZipOper_UnZipProgressEvent(long currentByte, long sumCountByte)
        {
            if (UnZipProgressEvent != null)
            {
                UnZipProgressEvent(currentByte, sumCountByte);
            }
        }

        #endregion

        #region 方法
        /// <summary>
        /// 获取正确的资源包名称
        /// </summary>
        /// <param name="bookName">书名称</param>
        /// <param name="ext">包后缀，默认为zip</param>
        /// <returns></returns>
        public string CreatePackageName(string bookName, string ext = ".zip")
        {
            //如果书名称中，包括了"_"下划线，则将其替换成-
            if (bookName.Contains("_"))
            {
                bookName = bookName.Replace("_", "-");
            }
            // Underscores in the book name become hyphens, so the "_" before the version is the
            // only one. For example, "Math_1" gives "Math-1_v" followed by today's date as
            // yyyyMMdd and then ext. A null bookName throws.
            return bookName + "_" + "v" + DateTime.Now.ToString("yyyyMMdd")+ext;
        }
        /// <summary>
        /// aes加密资源包
        /// </summary>
        /// <param name="srcPackage">原始包名称</param>
        /// <param name="destPackage">加密后包名称</param>
        public void EncryptPackage(string srcPackage, string destPackage)
        {
            // Delegates to the encryptor, whose progress reaches the forwarded events.
            mCryptorOper.EncryptFileAES(srcPackage, destPackage);
        }
        /// <summary>
        /// 解密资源包
        /// </summary>
        /// <param name="srcPackage">加密包名</param>
        /// <param name="destPackage">解密后的源包名称</param>
        public void DecryptPackage(string srcPackage, string destPackage)
        {

            mCryptorOper.DecryptFileAES(srcPackage, destPackage);
        }
        /// <summary>
        /// 保存json字符串到文件
        /// </summary>
        /// <param name="json">json字符串</param>
        /// <param name="fileFullName">保存路劲名称</param>
        public void SaveJson2File(string json, string fileFullName)
        {
            // A blank path writes nothing and reports nothing. FileMode.Create replaces an
            // existing file, and StreamWriter with Encoding.UTF8 writes a byte order mark first.
            if (!string.IsNullOrWhiteSpace(fileFullName))
            {
                using (FileStream fs = new FileStream(fileFullName, FileMode.Create,FileAccess.Write))
                using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                {
                    sw.Write(json);
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// 读取file到json
        /// </summary>
        /// <param name="fileFullName">读取的文件名称</param>
        /// <returns></returns>
        public string ReadFile2Json(string fileFullName)
        {
            // Returns null, not an empty string, for a blank path or a missing file, and callers
            // treat null as absent. The reader accepts files with or without a UTF-8 byte order
            // mark.
            if (!string.IsNullOrWhiteSpace(fileFullName)&&File.Exists(fileFullName))
            {
                using (FileStream fs = new FileStream(fileFullName, FileMode.Open, FileAccess.Read))
                using (StreamReader sw = new StreamReader(fs, Encoding.UTF8))
                {
                    string content = sw.ReadToEnd();
                    sw.Close();
                    fs.Close();
                    return content;
                }
            }
            return null;

        }
        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="dirPath">源文件夹</param>
        /// <param name="zipFullName">生存zip包的完整路径名称</param>
        public void ZipDirectory(string dirPath, string zipFullName)
        {
            mZipOper.ZipDirectory(dirPath, zipFullName);
        }
        /// <summary>
        /// 把zip包解压到指定文件夹
        /// </summary>
        /// <param name="zipFullName">Zip包路径</param>
        /// <param name="dirPath">存储解压缩包的文件夹</param>
        public void UnZipFile(string zipFullName, string dirPath)
        {
            mZipOper.UnZipFile(zipFullName, dirPath);
        }

        /// <summary>
        /// 删除旧的导出文件
        /// </summary>
        public void ClearAllLog(string fileFullName)
        {
            // A missing file is not an error; the call just returns.
            if (File.Exists(fileFullName))
            {
                File.Delete(fileFullName);
            }
        }

        /// <summary>
        /// json写入 destPath 下的文件
        /// </summary>
        public bool WriteJsonFile(string destPath, string fileName, string json)
        {
            // The folder is created when absent. The method returns true whenever no exception is
            // thrown.
            Directory.CreateDirectory(destPath);
            SaveJson2File(json, Path.Combine(destPath, fileName));
            return true;
        }

        /// <summary>
        /// 打包: 各组文件 (相对包文件夹的路径) 压进 包文件夹.ext; 文件夹连同其下的文件, 不在的文件略过
        /// </summary>
        public void SendPackFiles(Dictionary<int, List<string>> filesToZip, string ext)
        {
            // Files are staged in a sibling folder named mPackDir plus "_pack" and keep their path
            // relative to mPackDir. With mPackDir X\p, X\p\sounds\a.mp3 goes to
            // X\p_pack\sounds\a.mp3, while a path outside mPackDir keeps only its name at the
            // staging root.
            string temp = mPackDir.TrimEnd('\\', '/') + "_pack";
            // Null lists are skipped, and the dictionary keys are ignored; only the values are
            // packed.
            foreach (string file in filesToZip.Values.Where(files => files != null).SelectMany(files => files))
            {
                string dest = Path.Combine(temp, file.StartsWith(mPackDir) ? file.Substring(mPackDir.Length).TrimStart('\\', '/') : Path.GetFileName(file));
                // Paths that exist neither as a file nor as a folder are skipped. A false result
                // from Utility.Overwrite aborts with an IOException before any zip is made.
                if ((File.Exists(file) || Directory.Exists(file)) && !Utility.Overwrite(file, dest, true))
                {
                    throw new IOException("打包失败: " + file);
                }
            }
            // Creating the staging folder here gives the zip step a folder even when nothing was
            // copied. The zip is named mPackDir plus ext, for example X\p.zip, and the staging
            // folder is removed afterwards.
            Directory.CreateDirectory(temp);
            ZipDirectory(temp, mPackDir.TrimEnd('\\', '/') + ext);
            Directory.Delete(temp, true);
        }

        public T GetLantevanPointReadInfoByJsonFile<T>(string jsonFullName)
        {
            string json = ReadFile2Json(jsonFullName);
            // A missing file or a blank path returns default(T); malformed JSON throws from
            // Json.NET.
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// 包的教材与用户 (book.json, bookState.json) 及书签 (userBookMark.json); 不是教材包时为 null
        /// </summary>
        public BookMarkModelList GetPackUserBookMarkInfo()
        {
            // book.json marks the folder as a book package; without it no bookmark list is built.
            TextBook book = GetLantevanPointReadInfoByJsonFile<TextBook>(Path.Combine(mPackDir, BookJson));
            if (book == null)
            {
                return null;
            }
            // A missing userBookMark.json still yields an empty list that carries the book ID and
            // name.
            var list = GetPackUserBookMarkInfo(Path.Combine(mPackDir, UserBookMarkJson)) ?? new BookMarkModelList();
            JArray states = GetLantevanPointReadInfoByJsonFile<JArray>(BookStateJsonFile);
            list.BookID = book.BookId;
            list.BookName = book.BookName;
            // The user ID comes from the first entry of bookState.json, under "UserID" or else
            // "UserId_". It is null when the file is missing or empty, or when the entry has
            // neither key.
            list.UserId = states == null || states.Count == 0 ? null : (string)states[0]["UserID"] ?? (string)states[0]["UserId_"];
            return list;
        }

        public BookMarkModelList GetPackUserBookMarkInfo(string jsonFullName)
        {
            var marks = GetLantevanPointReadInfoByJsonFile<List<BookMarkModel>>(jsonFullName);
            // Returning null here lets the overload above substitute an empty list.
            return marks == null ? null : new BookMarkModelList(marks);
        }

        public UserResourceModelList GetPackUserReses(string jsonFullName)
        {
            return GetLantevanPointReadInfoByJsonFile<UserResourceModelList>(jsonFullName);
        }

        /// <summary>
        /// 翻卡数据 (*.fdf) 文件
        /// </summary>
        public List<string> GetPageFDFFilesPath(string parentPath)
        {
            // Searches all subfolders; a missing folder gives an empty list, never null.
            return Directory.Exists(parentPath) ? Directory.GetFiles(parentPath, "*.fdf", SearchOption.AllDirectories).ToList() : new List<string>();
        }

        /// <summary>
        /// 该用户是否已有这本教材
        /// </summary>
        public bool IsImportBookExists(string userId, string bookId)
        {
            // The record is looked up by book ID alone. The result is true only when a record
            // exists and its UserId equals userId exactly.
            TransferTextbookModel model = new TransferTextBookDataAccess().GetTransferBookIsExists(bookId);
            return model != null && model.UserId == userId;
        }

        public bool CheckContainReses(string jsonFullName)
        {
            // True only when GetBookStateInfo found book.json and the given file, and
            // resources.json parsed to a non-null list.
            BookStateModel model = GetBookStateInfo(jsonFullName);
            return model != null && model.Resource != null;
        }

        /// <summary>
        /// 由包内 book.json 与 resources.json 得到教材状态 (各章节的资源); bookState.json 不在时为 null
        /// </summary>
        public BookStateModel GetBookStateInfo(string jsonFullName)
        {
            // book.json and resources.json are always read from mPackDir; jsonFullName is only
            // tested for existence.
            TextBook book = GetLantevanPointReadInfoByJsonFile<TextBook>(Path.Combine(mPackDir, BookJson));
            if (!File.Exists(jsonFullName) || book == null)
            {
                return null;
            }
            // resources.json is optional. Without it, the model carries only the book ID and info,
            // and Resource and Units are not assigned.
            List<ResourceInfoModel> reses = GetLantevanPointReadInfoByJsonFile<List<ResourceInfoModel>>(Path.Combine(mPackDir, ResourcesJson));
            var model = new BookStateModel
            {
                BookID = book.BookId,
                BookInfo = new TextbookModel { TextbookId = book.BookId, BookName = book.BookName, Name = book.BookName, ShortName = book.ShortName, CoverPath = book.CoverPath, OrderNum = book.OrderNum }
            };
            if (reses != null)
            {
                model.Resource = reses.Select(r => new ResourceStateModel { ResId = r.ResId, UnitId = r.UnitId, PageNum = r.PageNum, MyName = r.Name, Author = r.Author, PicUrl = r.PicUrl, PicMd5 = r.PicMd5, JsonUrl = r.JsonUrl, JsonMd5 = r.JsonMd5, IsPeriodic = r.IsPeriodic, TypeFloor = r.TypeFloor, TypeThead = r.TypeThead }).ToList();
                // Units group the resources by ChapterId in first-seen order. Each unit's Data
                // reuses the ResourceStateModel objects built above, matched by ResId: resources A
                // and B in chapter 1 and C in chapter 2 give two units, [A, B] and [C]. Duplicate
                // ResIds all map to the first matching object.
                model.Units = reses.GroupBy(r => r.ChapterId).Select(g => new UnitStateModel
                {
                    BookId = book.BookId,
                    UnitId = g.Key,
                    Data = g.Select(r => model.Resource.First(s => s.ResId == r.ResId)).ToArray()
                }).ToList();
            }
            return model;
        }

        public TextbookModel GetTextbookInfoModel(BookStateModel model)
        {
            // A null state model gives a null book info instead of throwing.
            return model == null ? null : model.BookInfo;
        }

        /// <summary>
        /// 包内 pageAnswerRes.json 的答疑 (重点、难点)
        /// </summary>
        public BookAnswerModelList GetBookIAnswerInfo(string jsonFullName)
        {
            // Reads pageAnswerRes.json from mPackDir and ignores jsonFullName; a missing file
            // returns null rather than an empty list.
            JArray answers = GetLantevanPointReadInfoByJsonFile<JArray>(Path.Combine(mPackDir, PageAnswerResJson));
            if (answers == null)
            {
                return null;
            }
            // Each entry maps AnswerId and MID, and BookId comes from the nested
            // Resource.TextbookId. Absent keys or a missing Resource yield null instead of
            // throwing.
            return new BookAnswerModelList
            {
                Data = answers.Select(a => new BookAnswerModel { AnswerId = (string)a["AnswerId"], MID = (string)a["MID"], BookId = (string)a["Resource"]?["TextbookId"] }).ToArray()
            };
        }

        /// <summary>
        /// 包内 chapters.json 的目录
        /// </summary>
        public List<ChapterModel> GetChaptersInfoList(string jsonFullName)
        {
            // A missing chapters.json gives an empty list. Keys are read as strings, so absent
            // keys become null, and ChapterName falls back to "Name" when "ChapterName" is absent.
            JArray rows = GetLantevanPointReadInfoByJsonFile<JArray>(Path.Combine(mPackDir, ChaptersJson)) ?? new JArray();
            return rows.Select(r => new ChapterModel
            {
                ChapterId = (string)r["ID"],
                TextbookId = (string)r["TbId"],
                ParentId = (string)r["PId"],
                ChapterName = (string)r["ChapterName"] ?? (string)r["Name"],
                StartIndex = (string)r["StartIndex"],
                EndIndex = (string)r["EndIndex"]
            }).ToList();
        }
        #endregion
    }
}
