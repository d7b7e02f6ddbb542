/*
 * Static helpers for a desktop client: classify network connectivity through a wininet call plus
 * .NET interface data, build filtered MetaList dictionaries from JSON, report whether a path or id
 * is still in the download or upload queues, and test text for reserved characters. Dictionary
 * lookups read cached Consts records from LocalDataService first. They fall back to built-in text
 * from GetDefaultConstData only when no usable cached record exists. Both paths deserialize a
 * MetaData list, filter it, and return null rather than an empty MetaList. IsAddData, backed by
 * ConfigHelper, gates a single category value on the name-filtered paths.
 */
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.SelvaRa.Model;
using SELMELIO.Utilities;
using SELMELIO.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 提供系统操作类
    /// </summary>
    public class CommonHandle
    {
        #region 获取网络连接状态

        /// <summary>
        /// Windows wininet API that returns true when the system reports a connection; its second
        /// argument is reserved and must be 0.
        /// </summary>
        [DllImport("wininet.dll")]
        static extern bool InternetGetConnectedState(out int connectionDescription, int reservedValue);

        /// <summary>
        /// There are three outcomes. The result is offline when wininet or .NET reports no network,
        /// or when no Ethernet interface exists. Otherwise the first Ethernet interface found
        /// decides: offline_unplug if its physical address text equals the fixed value below, and
        /// isOnline for any other address. Wireless and other interface types are skipped, so a
        /// machine whose only interfaces are non-Ethernet returns offline.
        /// </summary>
        public static ConnectedState GetInternetConnectedState()
        {
            int description;

            if (InternetGetConnectedState(out description, 0))
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface item in interfaces)
                    {
                        if (item.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            var t = item.GetPhysicalAddress().ToString();
                            // The comparison is against the address as PhysicalAddress.ToString
                            // renders it: uppercase hex with no separators.
                            if (t == "00000000000000E0")
                            {
                                return ConnectedState.offline_unplug;
                            }
                            else
                            {
                                return ConnectedState.isOnline;
                            }
                        }
                    }
                }
            }

            return ConnectedState.offline;
        }
        #endregion

        #region 获取字典表数据

        /// <summary>
        /// The name filter is a case-sensitive substring match on MetaData.Name, and an empty
        /// strName keeps every entry; for example, strName "Math" keeps "Math A" and drops "Art".
        /// Entries that pass the name filter must also pass IsAddData.
        /// </summary>
        public static MetaList GetConstData(int id, string strName)
        {
            MetaList mLists = new MetaList();
            Consts c = new Consts();
            if (LocalDataService.Instance().Datas != null)
            {
                // Takes the first cached record for this id whose ConstValue is not only
                // whitespace.
                c = LocalDataService.Instance().Datas.Where(o => o.ConstId == id && o.ConstValue.Trim() != "").FirstOrDefault();
            }  
            // A usable record needs a non-empty value and text; otherwise the built-in data for id
            // is used through GetConstDataReal with the same name filter.
            if (c != null && c.ConstValue != "" && c.ConstText != "")
            {
                List<MetaData> listData = null;
                listData = JsonConvert.DeserializeObject<List<MetaData>>(c.ConstValue);
                if (listData != null)
                {
                    foreach (MetaData metaData in listData)
                    {
                        if (strName != string.Empty)
                        {
                            if (metaData.Name.ToString().Contains(strName) == false)
                            {
                                continue;
                            }
                        }

                        if (CommonHandle.IsAddData(id, metaData.Value))
                        {
                            mLists.Add(metaData.Name, metaData.Value);
                        }
                    }
                }
            }
            else
            {
                return GetConstDataReal(id, strName);
            }
            if (mLists.Count <= 0)
            {
                return null;
            }
            else
            {
                return mLists;
            }
        }

        /// <summary>
        /// Same flow as GetConstData, but it filters by authorization instead of IsAddData. A null
        /// lstAuthorizeId keeps every entry, while a non-null list keeps only entries whose Value
        /// text it contains. An empty list therefore keeps nothing and the method returns null.
        /// </summary>
        public static MetaList GetAuthorizeConstData(int id, string strName, List<string> lstAuthorizeId)
        {
            MetaList mLists = new MetaList();
            Consts c = null;
            if (LocalDataService.Instance().Datas != null)
            {
                // Unlike GetConstData, this takes the first record with this id whatever its
                // value, so that record alone decides between cached and built-in data.
                c = LocalDataService.Instance().Datas.Where(o => o.ConstId == id).FirstOrDefault();
            }
            if (c != null && c.ConstValue != "" && c.ConstText != "")
            {
                List<MetaData> listData = null;
                listData = JsonConvert.DeserializeObject<List<MetaData>>(c.ConstValue);
                if (listData != null)
                {
                    foreach (MetaData metaData in listData)
                    {
                        if (strName != string.Empty)
                        {
                            if (metaData.Name.ToString().Contains(strName) == false)
                            {
                                continue;
                            }
                        }

                        if (lstAuthorizeId != null)
                        {
                            if (lstAuthorizeId.Contains(metaData.Value.ToString()) == true)
                            {
                                mLists.Add(metaData.Name, metaData.Value);
                            }
                        }
                        else
                        {
                            {
                                mLists.Add(metaData.Name, metaData.Value);
                            }
                        }
                    }
                }
            }
            else
            {
                // The built-in fallback takes no name argument, so strName narrows only cached
                // data.
                return GetAuthorizeConstDataReal(id, lstAuthorizeId);
            }
            if (mLists.Count <= 0)
            {
                return null;
            }
            else
            {
                return mLists;
            }
        }
        /// <summary>
        /// 判断是否可以添加到数据集
        /// </summary>
        /// <param name="constid"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        private static bool IsAddData(int constid, object valueKey)
        {
            // Only one pair is ever rejected: Category with value text "301", and only when
            // ConfigHelper.GetEnableSyncYunResource is false, for example when Config.xml lacks
            // that key. Every other id and value passes.
            if (constid == (int)DictedDataType.Category && valueKey.ToString() == "301")
            {
                if (!ConfigHelper.GetEnableSyncYunResource())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the same name filter and IsAddData gate as GetConstData, but to the built-in
        /// text for id rather than to cached records.
        /// </summary>
        public static MetaList GetConstDataReal(int id, string strName)
        {
            string strText = GetDefaultConstData(id);
            MetaList mLists = new MetaList();
            List<MetaData> listData = null;
            listData = JsonConvert.DeserializeObject<List<MetaData>>(strText);
            if (listData != null)
            {
                foreach (MetaData metaData in listData)
                {
                    if (strName != string.Empty)
                    {
                        if (metaData.Name.ToString().Contains(strName) == false)
                        {
                            continue;
                        }
                    }
                    if (CommonHandle.IsAddData(id, metaData.Value))
                    {
                        mLists.Add(metaData.Name, metaData.Value);
                    }
                }
            }

            if (mLists.Count <= 0)
            {
                return null;
            }
            else
            {
                return mLists;
            }
        }

        /// <summary>
        /// Applies the authorization filter of GetAuthorizeConstData to the built-in text for id,
        /// with no name filter.
        /// </summary>
        public static MetaList GetAuthorizeConstDataReal(int id, List<string> lstAuthorizeId)
        {
            string strText = GetDefaultConstData(id);
            MetaList mLists = new MetaList();
            List<MetaData> listData = null;
            listData = JsonConvert.DeserializeObject<List<MetaData>>(strText);
            if (listData != null)
            {
                foreach (MetaData metaData in listData)
                {
                    if (lstAuthorizeId != null)
                    {
                        if (lstAuthorizeId.Contains(metaData.Value.ToString()) == true)
                        {
                            mLists.Add(metaData.Name, metaData.Value);
                        }
                    }
                    else
                    {
                        {
                            mLists.Add(metaData.Name, metaData.Value);
                        }
                    }
                }
            }

            if (mLists.Count <= 0)
            {
                return null;
            }
            else
            {
                return mLists;
            }
        }

        /// <summary>
        /// Maps each supported id to built-in dictionary text produced by Guid.GuidTo16String,
        /// which the callers parse as a JSON MetaData list. Covered ids are thirteen DictedDataType
        /// members plus three literal ids; any other id returns string.Empty.
        /// </summary>
        private static string GetDefaultConstData(int id)
        {
            string strText = string.Empty;
            switch (id)
            {
                case (int)DictedDataType.BoookPressVersion:
                    strText = Guid.GuidTo16String("D3916C76-3E17-4824-827F-F257BF2B0E36");
                    break;
                case (int)DictedDataType.ContentType:
                    strText = Guid.GuidTo16String("1118BB08-9EF9-41F0-9A74-7CEF0BF3E57C");
                    break;
                case (int)DictedDataType.Discipline:
                    strText = Guid.GuidTo16String("1F46D292-181C-4498-85A1-6110EBEF9DD0");
                    break;
                case (int)DictedDataType.EducationStage:
                    strText = Guid.GuidTo16String("A182D2FE-B5D4-4038-845E-A31699E818CF");
                    break;
                case (int)DictedDataType.MaterialManualType:
                    strText = Guid.GuidTo16String("6DFB4FB4-24F8-467A-9812-877EBF4296A8");
                    break;
                case (int)DictedDataType.Pedagogy:
                    strText = Guid.GuidTo16String("B9AFE507-470F-4FCB-8BD5-1BE27F4E0FAA");
                    break;
                case (int)DictedDataType.ResourceType:
                    strText = Guid.GuidTo16String("8B034CC3-9C16-4FD5-9934-25DC6EFD7998");
                    break;
                case (int)DictedDataType.Grade:
                    strText = Guid.GuidTo16String("DD5CA579-C08B-47C0-A88F-8EE5E1C60D30");
                    break;
                case (int)DictedDataType.MederiaType:
                    strText = Guid.GuidTo16String("FC193B6E-D693-4469-B333-B2E8FCCA0AAB");
                    break;
                case (int)DictedDataType.Subject:
                    strText = Guid.GuidTo16String("4E2E4967-D69F-4CCA-94A3-07E4B231948B");
                    break;
                case (int)DictedDataType.Category:
                    strText = Guid.GuidTo16String("874FAFA2-E41F-4531-85B2-4B9F05A39CC1");
                    break;
                case (int)DictedDataType.ResourceAuth:
                    strText = Guid.GuidTo16String("7B4F02B3-A51E-4108-AED3-34F19F9F5E42");
                    break;
                case (int)DictedDataType.SchoolSection:
                    strText = Guid.GuidTo16String("05A60363-D147-424C-BFCF-DE2370FB52FC");
                    break;
                case 10004:
                    strText = Guid.GuidTo16String("0C53141C-0725-471A-8038-98EDB81A52EB");
                    break;
                case 1001:
                    strText = Guid.GuidTo16String("4E1E6DCE-948E-4BB2-809B-92C35F612F0A");
                    break;
                case 1010:
                    strText = Guid.GuidTo16String("C9590481-95BA-419C-B3A1-1AE782D20C2D");
                    break;
                default:
                    break;
            }
            return strText;
        }
        #endregion

        #region 判断程序是否正在上传及下载资源

        /// <summary>
        /// 判断程序是否正在下载资源
        /// </summary>
        /// <param name="strLocalPath">资源本地路径</param>
        /// <returns>返回true表示正在下载，返回false表示没在下载</returns>
        public static bool CheckIsDownloading(string strLocalPath)
        {
            // Entries are matched on LocalPath, ignoring case. The result is false when no entry
            // has this path, and false when some entry with this path is Completed and its Id is
            // not yet in DownLoadFileLib's CompletedIds; otherwise it is true. So a path with only
            // an in-progress entry, or whose Completed entry is already in CompletedIds, reports
            // true.
            List<TransferFileModel> transferFileModelSourceList = DownLoadFileLib.Instance().getSourceLIst();
            if (transferFileModelSourceList.Count(a => a.LocalPath.Equals(strLocalPath,StringComparison.OrdinalIgnoreCase)) > 0)//判断资源是否在下载队列 TransferFileModel.State
            {
                if (transferFileModelSourceList.Where(a => a.LocalPath.Equals(strLocalPath,StringComparison.OrdinalIgnoreCase) && a.State == TransferState.Completed && DownLoadFileLib.Instance().CompletedIds.ContainsKey(a.Id) == false).Count() > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 判断程序是否正在上传资源
        /// </summary>
        /// <param name="id">资源ID</param>
        /// <returns>返回true表示正在上传，返回false表示没在上传</returns>
        public static bool CheckIsUploading(string id)
        {
            // Entries are matched on Id exactly. No entry gives false, any Completed entry for the
            // id gives false, and entries that exist with none Completed give true. Unlike the
            // download check, CompletedIds plays no part.
            List<TransferFileModel> transferFileModelSourceList = UploadFileLib.Instance().getSourceLIst();
            if (transferFileModelSourceList.Count(a => a.Id == id) > 0)
            {
                if (transferFileModelSourceList.Where(a => a.Id == id && a.State == TransferState.Completed).Count() > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 检查字符串中是否含有特殊字符
        /// <summary>
        /// 检查字符串中是否含有特殊字符，返回true时表示含有特殊字符
        /// </summary>
        /// <param name="strInput">需要被检查的字符串</param>
        /// <returns></returns>
        public static bool CheckIsCoontainSpecialChar(string strInput)
        {
            // Eleven characters count as special: the nine that Windows forbids in file names,
            // plus '.' and ';'. Because '.' is included, "report.docx" returns true; an empty
            // string returns false.
            char[] chrArr = new char[]
            {
                '\\',
                '/',
                ':',
                '*',
                '?',
                '\"',
                '<',
                '>',
                '|',
                '.',
                ';',
            };

            // Stops at the first listed character found, so the order of the array does not change
            // the result.
            for (int i = 0; i < chrArr.Length; i++)
            {
                if (strInput.Contains(chrArr[i]))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
