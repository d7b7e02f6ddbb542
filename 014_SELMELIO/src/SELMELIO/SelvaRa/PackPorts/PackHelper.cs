using System;
using System.IO;
using System.Text;
using SELMELIO.Utilities;
using Newtonsoft.Json;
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
        public readonly string UserResourcesJson = "userresource.json";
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
            mCryptorOper.ZipProgressEvent += MZipOper_ZipProgressEvent;
            mCryptorOper.UnZipProgressEvent += MZipOper_UnZipProgressEvent;
            
            this.mZipOper = new ZipHelper();
            mZipOper.ZipProgressEvent += new ZipProgressHandle(MZipOper_ZipProgressEvent);
            mZipOper.UnZipProgressEvent += new UnZipProgressHandle(MZipOper_UnZipProgressEvent);
        }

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
            return bookName + "_" + "v" + DateTime.Now.ToString("yyyyMMdd")+ext;
        }
        /// <summary>
        /// aes加密资源包
        /// </summary>
        /// <param name="srcPackage">原始包名称</param>
        /// <param name="destPackage">加密后包名称</param>
        public void EncryptPackage(string srcPackage, string destPackage)
        {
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
            if (!string.IsNullOrWhiteSpace(fileFullName))
            {
                FileStream fs = new FileStream(fileFullName, FileMode.Create,FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.Write(json);
                sw.Flush();
                sw.Close();
                fs.Close();
            }
        }
        /// <summary>
        /// 读取file到json
        /// </summary>
        /// <param name="fileFullName">读取的文件名称</param>
        /// <returns></returns>
        public string ReadFile2Json(string fileFullName)
        {
            if (!string.IsNullOrWhiteSpace(fileFullName)&&File.Exists(fileFullName))
            {
                FileStream fs = new FileStream(fileFullName, FileMode.Open, FileAccess.Read);
                StreamReader sw = new StreamReader(fs, Encoding.UTF8);
                string content = sw.ReadToEnd();
                sw.Close();
                fs.Close();
                return content;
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
        #endregion
    }
}
