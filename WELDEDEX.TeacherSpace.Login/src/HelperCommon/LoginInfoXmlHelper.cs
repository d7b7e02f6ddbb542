/*
 * Persists remembered login entries as an XML-serialized list in one fixed file under the local
 * data folder. CreateXml copies each entry with user name and password encrypted by
 * CryptInfoHelper, then replaces the file. GetLoginInfo and GetLoginInfoList read the file back
 * and return copies whose two fields are decrypted by DecryptInfoHelper. The auto-logon flag, the
 * remember-password flag and tenantId are copied unchanged in both directions, so a saved list
 * round-trips to equal plain-text entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using WELDEDEX.TeacherSpace.Core;
using WELDEDEX.TeacherSpace.Core.Model;

namespace WELDEDEX.TeacherSpace.Login.HelperCommon
{
    /// <summary>
    /// 登录信息序列化与反序列化的类
    /// </summary>
    public class LoginInfoXmlHelper
    {
        private string fullFilePath;
        private CryptInfoHelper cryptInfo = new CryptInfoHelper();
        private DecryptInfoHelper decryptInfo = new DecryptInfoHelper();

        public LoginInfoXmlHelper()
        {
            string PathFolder = TeacherSpaceCoreConst.GetLocalDataFolder();
            string FileName = "LoginInfoXml.xml";
            fullFilePath = Path.Combine(PathFolder, FileName);
        }

        /// <summary>
        /// 返回登录信息对象
        /// </summary>
        public ObservableCollection<RememberUserInfo> GetLoginInfo()
        {
            // Starts empty, so a missing file yields an empty collection rather than null.
            List<RememberUserInfo> loginInfo = new List<RememberUserInfo>();

            // Any failure while opening or deserializing the file is swallowed here and leaves the
            // list empty. Decryption in the loop below sits outside this try, so its errors still
            // reach the caller.
            try
            {
                if (InfoFile.Exists)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(loginInfo.GetType());
                    using (Stream stream = InfoFile.OpenRead())
                    {
                        loginInfo = xmlSerializer.Deserialize(stream) as List<RememberUserInfo>;
                    }
                }
            }
            catch (Exception)
            {
            }

            ObservableCollection<RememberUserInfo> userInfo = new ObservableCollection<RememberUserInfo>();

            foreach (RememberUserInfo item in loginInfo)
            {
                 // Each entry is rebuilt rather than edited, so the deserialized objects keep
                 // their encrypted values.
                 userInfo.Add(new RememberUserInfo { AutomaticLogon = item.AutomaticLogon, RememberPwd = item.RememberPwd, UserName = decryptInfo.GetDecrypte(item.UserName), UserPwd = decryptInfo.GetDecrypte(item.UserPwd), tenantId = item.tenantId });
            }
            return userInfo;
        }

        /// <summary>
        /// Gives the same entries as GetLoginInfo, but as a List and without the try, so an
        /// unreadable file or malformed XML throws to the caller.
        /// </summary>
        public List<RememberUserInfo> GetLoginInfoList()
        {
            List<RememberUserInfo> loginInfo = new List<RememberUserInfo>();

            if (InfoFile.Exists)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(loginInfo.GetType());
                using (Stream stream = InfoFile.OpenRead())
                {
                    loginInfo = xmlSerializer.Deserialize(stream) as List<RememberUserInfo>;
                }
            }

            List<RememberUserInfo> resuultUserInfo = new List<RememberUserInfo>();

            foreach (RememberUserInfo item in loginInfo)
            {                
                resuultUserInfo.Add(new RememberUserInfo { AutomaticLogon = item.AutomaticLogon, RememberPwd = item.RememberPwd, UserName = decryptInfo.GetDecrypte(item.UserName), UserPwd = decryptInfo.GetDecrypte(item.UserPwd), tenantId = item.tenantId });
            }

            return resuultUserInfo;
        }

        /// <summary>
        /// 获取登录信息文本
        /// </summary>
        private FileInfo InfoFile
        {
            // A fresh FileInfo is made on each access because FileInfo caches Exists after first
            // use. A new object sees a file that was just created or deleted.
            get { return new FileInfo(fullFilePath); }
        }

        /// <summary>
        /// xmlHelper序列化为xml信息
        /// </summary>
        private void Create_Xml(List<RememberUserInfo> loginInfo)
        {
            List<RememberUserInfo> infoFile = new List<RememberUserInfo>();

            foreach (RememberUserInfo item in loginInfo)
            {
                // Encrypts into new objects, so the caller's list still holds plain text after
                // saving.
                infoFile.Add(new RememberUserInfo { AutomaticLogon = item.AutomaticLogon, RememberPwd = item.RememberPwd, UserName = cryptInfo.GetEncrypt(item.UserName), UserPwd = cryptInfo.GetEncrypt(item.UserPwd), tenantId = item.tenantId });
            }

            //创建序列化和反序列化的对象  
            XmlSerializer xmlSerializer = new XmlSerializer(infoFile.GetType());
            //判断文件是否存在
            if (InfoFile.Exists)
            {
                // OpenWrite does not truncate an existing file. Without this delete, a shorter new
                // XML would leave the tail of the old content behind and break later
                // deserialization.
                InfoFile.Delete();
            }
            //创建 fileStream 文件流   括号中为流保存的文件，如果没有则会自动创建，如果有则覆盖
            using (Stream stream = InfoFile.OpenWrite())
            {
                //调用 xmlSerializer 将数据类写入文件中
                xmlSerializer.Serialize(stream, infoFile);
            }
        }

        public void CreateXml(List<RememberUserInfo> loginInfo)
        {
            Create_Xml(loginInfo);
        }
    }
}
