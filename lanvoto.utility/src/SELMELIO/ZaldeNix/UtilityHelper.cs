using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.OsInfo;
using SELMELIO.Threading;
using SELMELIO.Utilities;

namespace SELMELIO.ZaldeNix
{
    /// <summary>
    /// 类功能描述：部分全局/共用类方法类
    /// </summary>
    public static class UtilityHelper
    {
        #region 静态构造函数
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static UtilityHelper()
        {
            // 初始加解密
            mEncryptorHelper = new EncryptorHelper();
        }
        #endregion

        #region 变量
        // 图书资源服务器
        private static string mTextBooksWebUrl;
        private static string mResourcesWebUrl;
        private static EncryptorHelper mEncryptorHelper;
        #endregion

        #region 32位系统的函数
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int connectionDescription, int reservedValue);
        #endregion

        #region 属性定义
        /// <summary>
        /// 属性  图文资源目录
        /// </summary>
        public static string TextBooksWebUrl
        {
            get
            {
                return null;
            }
            set { }
        }
        #endregion

        #region 公共函数
        /// <summary>
        /// 函数功能：获取文件大小(byte)
        /// </summary>
        /// <param name="strFilePath">物理文件路径</param>
        /// <returns>ret大于-1表示获取到文件大小，小于-1表示获取失败</returns>
        public static long GetFileSize(string strFilePath)
        {
            return 0;
        }

        /// <summary>
        /// 函数功能：拷贝文件
        /// </summary>
        /// <param name="strSourceFile">原始物理文件位置</param>
        /// <param name="strDesFolder">目标文件夹</param>
        /// <param name="strFileName">目标文件名</param>
        /// <returns>无</returns>
        public static void CopyFile(string strSourceFile, string strDesFolder, string strFileName, bool bOverWrite)
        {
        }

        /// <summary>
        /// 函数功能：删除指定的物理文件
        /// </summary>
        /// <param name="strFilePath">指定的物理文件路径</param>
        /// <returns>无</returns>
        public static void DelFile(string strFilePath)
        {
        }

        /// <summary>
        /// 删除目录下的所有文件列表(物理文件删除)
        /// </summary>
        /// <param name="strFolderPath"></param>
        public static void DelDirFiles(string strFolderPath)
        {
        }

        /// <summary>
        /// 复制文件至指定资源位置
        /// </summary>
        /// <param name="res"></param>
        public static void CopyFileToReference(UserResourceModel res)
        {
        }

        /// <summary>
        /// 拷贝不同对象的属性值
        /// </summary>
        /// <typeparam name="T">对象</typeparam>
        /// <param name="source">源对象</param>
        /// <param name="target">目标对象</param>
        public static void CopyTo<T>(T source, T target) where T : class, new()
        {
        }
        #endregion

        #region 获取章节列表数据
        /// <summary>
        /// 获取子章节列表
        /// </summary>
        /// <param name="bookid"></param>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        public static List<string> GetSubChapterLst(string chapterId, string bookid)
        {
            return null;
        }

        /// <summary>
        /// 遍历章节数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="node"></param>
        /// <param name="id"></param>
        private static void ForeachPropertyNode(object list, object node, object id)
        {
        }

        /// <summary>
        /// 获取指定章节及子章节的ID列表
        /// </summary>
        /// <param name="currentChapter">指定章节节点</param>
        /// <returns>list:ChapterId列表</returns>
        private static List<string> GetSelectedChapterAndChildIDs(object currentChapter)
        {
            return null;
        }
        /// <summary>
        /// 获取章节起始页面
        /// </summary>
        /// <param name="chapterId"></param>
        /// <returns></returns>
        public static int GetChapterPageNum(string chapterId)
        {
            return 0;
        }
        #endregion

        #region 判断资源是否修改
        /// <summary>
        /// 判断-资源数据是否修改过
        /// </summary>
        /// <param name="userResMdl"></param>
        /// <returns></returns>
        public static bool IsUserResChanged(UserResourceModel userResMdl)
        {
            return true;
        }
        #endregion

        #region 将字符串转为Unicode编码格式
        /// <summary>
        /// 将字符串转为Unicode编码格式
        /// </summary>
        /// <param name="text">目标字符串</param>
        /// <returns></returns>
        public static string GetUnicode(string text)
        {
            return null;
        }
        #endregion - Unicode编码

        #region Base64编码
        /// <summary>
        /// 使用Base64编码
        /// </summary>
        /// <param name="data">数据</param>
        /// <returns>编码后的数据</returns>
        public static string EncodeBase64UTF8(string data)
        {
            return null;
        }
        #endregion

        #region 将图片转换成字符串
        /// <summary>
        /// 将图片转换成字符串
        /// </summary>
        /// <param name="Imagefilename">图片物理地址</param>
        /// <param name="formate">图片格式</param>
        /// <returns></returns>
        public static string ImgToBase64String(string Imagefilename, System.Drawing.Imaging.ImageFormat formate)
        {
            return null;
        }
        #endregion

        #region 获取时间格式
        /// <summary>
        /// 获取时间格式
        /// </summary>
        /// <returns>格式</returns>
        public static string GetDateTimeNow()
        {
            return null;
        }
        #endregion

        #region 获取云端缩略图
        /// <summary>
        /// 获取云端缩略图
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="bookId">云端资源ID</param>
        /// <returns></returns>
        public static string GetCloudThumb(string fileName, string bookId, bool isNeedCompress = true)
        {
            return null;
        }
        public static string ToImgFileCloud(string fileName, string bookId, string remoteFileName = "")
        {
            return null;
        }
        #endregion

        #region 将object转成int类型
        /// <summary>
        /// 将object转成int类型
        /// <param name="value">需要转换的值</param>
        /// <param name="defaultValue">转换失败之后，返回的默认值</param>
        /// </summary>
        public static int ToIntEx(this object value, int defaultValue = 0)
        {
            return 0;
        }
        #endregion        

        #region 枚举描述
        /// <summary>
        ///  获取枚举类子项描述信息
        /// </summary>
        /// <param name="enumSubitem">枚举类子项</param>
        /// <returns>枚举类子项描述信息</returns>
        public static string GetEnumDescription(Enum enumValue)
        {
            return null;
        }

        /// <summary>
        ///  获取枚举类子项标识（enum中的第二个参数）信息
        /// </summary>
        /// <param name="enumSubitem">枚举类子项</param>
        /// <returns>枚举类子项描述信息</returns>
        public static string GetEnumCatelog(Enum enumValue)
        {
            return null;
        }

        #region 验证文件命名是否合法
        /// <summary>
        /// 验证文件命名是否合法
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetInvalidFileName(string fileName)
        {
            return null;
        }

        /// <summary>
        /// 替换文件名中的非法字符
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string RemoveInvalidChars(string filename)
        {
            return null;
        }
        #endregion
        #endregion        
        #region 获取当前系统的位数
        /// <summary>
        /// 获取当前系统的位数
        /// </summary>
        /// <returns>32 64</returns>
        public static int GetOSBit()
        {
            return 0;
        }
        #endregion
    }
}
