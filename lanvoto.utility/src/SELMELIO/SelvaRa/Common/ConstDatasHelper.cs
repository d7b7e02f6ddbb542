/*
 * Keeps a local cascade-constants JSON file in step with a server, then refreshes a saved device
 * list. UpdateConstsAsync starts a BackgroundWorker whose DoWork reads the local file, collects
 * CR-prefixed CSIDs that entry CR001 refers to but the file lacks, fetches them through SdkHelper,
 * merges them in by CSID, sorts the list and writes it back. When the worker finishes,
 * GetDeviceList fetches the device list and stores it as themes\constants.json under the user
 * config folder, or posts a clear request when the list has not changed. The public read methods
 * parse the same cascade file synchronously to pull key/value maps out of CR001's property
 * hashtable. Both file paths are fixed once in the constructor and shared by every method.
 */
using SELMELIO.Models;
using SELMELIO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using DeviceFlags = SELMELIO.SelvaRa.Common.DeviceInfo;

namespace SELMELIO.SelvaRa.Common
{
    public class ConstDatasHelper
    {
        private BackgroundWorker mWorkerUpdate;
        public static EventHandler WhenConstDataRefreshHandler;
        /// <summary>
        /// Holds the last wrapper parsed from a server reply; only RefreshCascadeMetadata writes
        /// it.
        /// </summary>
        private JsonHelper json;
        /// <summary>
        /// Both paths come from FileHelper in the constructor; mCascadeFileName is read and
        /// rewritten by the refresh and read by GetXDs and GetXDCascadeXK.
        /// </summary>
        private string mCascadeFileName, mCascadeVertionFileName;

        public ConstDatasHelper()
        {
            mCascadeFileName = FileHelper.GetConstantsCascadeFile();
            mCascadeVertionFileName = FileHelper.GetConstantsCascadeVertionFile();
            // Writes the default empty content the first time, so the version file exists on disk
            // before anything runs.
            if (!File.Exists(mCascadeVertionFileName))
            {
                File.WriteAllText(mCascadeVertionFileName, sdkConstants.c_DefaultEmptyContent);
            }

            // DoWork runs on a pool thread; the completed handler runs after it ends, even when
            // DoWork threw.
            mWorkerUpdate = new BackgroundWorker();
            mWorkerUpdate.DoWork += mWorkerUpdate_DoWork;
            mWorkerUpdate.RunWorkerCompleted += mWorkerUpdate_RunWorkerCompleted;
        }

        //异步更新Constants数据
        private void mWorkerUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            RefreshCascadeMetadata();
        }

        /// <summary>
        /// 刷新级联元数据
        /// </summary>
        private void RefreshCascadeMetadata()
        {
            //加载本地数据，用于对比CSID是否存变
            string jsonFileFullName = mCascadeFileName;
            // If the file is missing, the refresh goes on with these empty defaults.
            string strLocalConstantsContent = sdkConstants.c_DefaultEmptyContent;
            SELMELIO.Models.ConstantsModelList localConstants = new ConstantsModelList();

            // Any read or parse error falls back to an empty list, so the refresh continues and
            // asks only for what CR001 can name.
            try
            {
                if (File.Exists(mCascadeFileName))
                {
                    strLocalConstantsContent = File.ReadAllText(mCascadeFileName);
                    localConstants = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<SELMELIO.Models.ConstantsModelList>(strLocalConstantsContent);
                    if (localConstants == null || localConstants.Datas == null)
                    {
                        localConstants = new ConstantsModelList();
                    }
                }
            }
            catch (Exception)
            {
                localConstants = new ConstantsModelList();
            }

            // 查询本地CSID是否不存在
            string updateConstantIDs = GetUpdateConstantIDs(localConstants);
            // Empty means either CR001 is missing or nothing it names is missing. In that case the
            // method sends no request and leaves the file as it is, and the completed handler
            // still refreshes the device list.
            if (String.IsNullOrEmpty(updateConstantIDs))
            {
                return;
            }
            // The result object is serialized and then parsed again as the generic wrapper, so
            // that its data member can be re-read as a ConstantsModel array.
            string strConstants = SELMELIO.Utilities.JsonHelper.SerializeObject(GetConstantByIds(updateConstantIDs));

            //请求存变的CSID，更新本地CSID
            if (!string.IsNullOrEmpty(strConstants))
            {
                json = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<SELMELIO.Utilities.JsonHelper>(strConstants);
                if (json != null && json.data != null)
                {
                    //服务器返回的最新数据
                    var datas = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<SELMELIO.Models.ConstantsModel[]>(json.data.ToString());
                    if (datas != null && datas.Length > 0)
                    {
                        ConstantsModelList constantListInExe = localConstants;

                        // Server entries replace local ones with the same CSID. For example, local
                        // [CR001, CR005] plus server [CR005] gives [CR001, new CR005]. The old
                        // entry is removed and the new one is appended, and the sort below
                        // restores the order.
                        foreach (var cst in datas)
                        {
                            ConstantsModel constantInExe = constantListInExe.Datas.Find(a => a.CSID == cst.CSID);
                            if (constantInExe != null)
                            {
                                constantListInExe.Datas.Remove(constantInExe);
                            }
                            constantListInExe.Datas.Add(cst);
                        }
                        // Orders by the integer after the first two characters, so CR002 (2) sorts
                        // before CR010 (10) even though a plain string sort would give the same
                        // pair in either form. A CSID whose remainder is not an integer makes
                        // Convert.ToInt32 throw, which ends DoWork before the write.
                        constantListInExe.Datas.Sort(delegate(ConstantsModel x, ConstantsModel y)
                        {
                            return Convert.ToInt32(x.CSID.Substring(2)) - Convert.ToInt32(y.CSID.Substring(2));
                        });

                        string strSaveConstantDatas = SELMELIO.Utilities.JsonHelper.SerializeObject(constantListInExe);

                        //存本地
                        File.WriteAllText(jsonFileFullName, strSaveConstantDatas);

                        // Runs only after the merged list is already saved, and compares that
                        // file's version with the stored timestamp.
                        if (IsCascadeVertionLower(jsonFileFullName))
                        {
                            SaveCascadeMetadata2Local(jsonFileFullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the comma-separated CSIDs in one SDK call. On failure it logs the code and
        /// message, but it still returns the result, so the caller serializes it either way.
        /// </summary>
        private ConstantsModelResult GetConstantByIds(string strUpdateIds)
        {
            ConstantsModelResult constantsModelResult = SdkHelper.Instance.PD_GetConstant<ConstantsModelResult>(strUpdateIds);

            if (!constantsModelResult.IsResult)
            {
                Log.WriteLog("错误：\r\nPD_GetConstant(" + strUpdateIds + ").error: " + DataHelper.CheckedLen(constantsModelResult.ResCode) + "," + DataHelper.CheckedLen(constantsModelResult.ResMessage) + "");
            }

            return constantsModelResult;
        }

        //保存请求到的设备列表数据
        public async Task GetDeviceList(string clientid)
        {
            await Task.Factory.StartNew(delegate()
            {
                ReturnGetPdpDtpDeviceList result = SdkHelper.Instance.PD_GetPdpDtpDeviceList(clientid);

                if (result != null)
                {
                    if (result.IsResult)
                    {
                        #region "备份设备列表（原来的）"
                        // The fresh list is compared with the stored copy as serialized text; any
                        // difference in formatting counts as a change.
                        var json = SELMELIO.Utilities.JsonHelper.SerializeObject(result.ReturnResult);
                        string n = FileHelper.GetAppUserCfgDir();
                        string fn = n + @"\themes";
                        if (!Directory.Exists(fn))
                        {
                            Directory.CreateDirectory(fn);
                        }
                        string fn2 = fn + @"\constants.json";
                        string str = FileHelper.ReadFromFile(fn2);
                        // An unchanged list triggers a clear request that carries the MAC address
                        // and device type. Whatever the clear call reports, its serialized
                        // ReturnResult replaces the stored list, and the return below skips
                        // writing the list itself.
                        if (json == str)
                        {
                            try
                            {
                                //向各系统在线服务器Post清理本地配置信息
                                string strPostXml = SELMELIO.Utilities.JsonHelper.SerializeObject(new { clientid = clientid, mac = DeviceFlags.Instance.MacAddress, serial = clientid, device_type = DeviceFlags.Instance.DeviceType, data = (object)null });
                                SELMELIO.Models.ResponseResult resultClear = SdkHelper.Instance.PD_ClearOnlineConfig(strPostXml);
                                if (resultClear.IsResult)
                                {
                                    string str_clear = SELMELIO.Utilities.JsonHelper.SerializeObject(resultClear.ReturnResult);
                                    FileHelper.WriteToFile(fn2, "", str_clear);
                                }
                                else
                                {
                                    string str_clear = SELMELIO.Utilities.JsonHelper.SerializeObject(resultClear.ReturnResult);
                                    FileHelper.WriteToFile(fn2, "", str_clear);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.WriteLog("clearonlineconfig:" + ex.Message);
                            }
                            return;
                        }
                        // A changed list, or one with no stored copy, overwrites constants.json.
                        FileHelper.WriteToFile(fn2, "", json);
                        #endregion
                    }
                }
            });
        }

        /// <summary>
        /// Builds the comma-separated CSID list for GetConstantByIds from CR001's properties. It
        /// returns an empty string when CR001 or its properties are absent.
        /// </summary>
        private string GetUpdateConstantIDs(ConstantsModelList localConstants)
        {
            //取出CR001级联取出本地Json的其他不存在的CSID,组成字符传
            string rstrIDs = string.Empty;
            List<String> ls = new List<string>();

            var constant = localConstants.Datas.Find(a => a.CSID == "CR001");
            if (constant != null)
            {
                Hashtable hash = constant.GetProp();
                if (hash != null)
                {
                    // The "sky" value is added without the not-present-locally check that the loop
                    // applies; the CR-prefix filter below still applies to it.
                    object on = FindKeyValueFromHashtable("sky", hash);
                    ls.Add(on.ToString());

                    #region 循环获取key/value
                    // Only top-level values are checked: nested hashtables are skipped, not
                    // searched. Only values that start with CR and have no local entry are kept,
                    // and the list keeps any duplicates.
                    foreach (DictionaryEntry pair in hash)
                    {
                        if (pair.Value == null)
                        {
                            continue;
                        }
                        if (!(pair.Value is Hashtable))
                        {
                            if (pair.Value.ToString().StartsWith("CR"))
                            {
                                if (localConstants.Datas.Find(a => a.CSID == pair.Value.ToString()) == null)
                                {
                                    ls.Add(pair.Value.ToString());
                                }
                            }
                        }
                    }
                    #endregion

                    // For example, ls = [CR003, CR007] builds "CR003,CR007,", and the final
                    // TrimEnd turns it into "CR003,CR007".
                    foreach (var cstid in ls)
                    {
                        if (cstid.ToString().StartsWith("CR"))
                        {
                            rstrIDs += cstid + ",";
                        }
                    }


                    #region 把本地的Constans替换为Devices
                    // Runs whenever CR001 has properties, whether or not any IDs were found. Every
                    // file in themes whose upper-cased full path contains CONSTANTS after the
                    // first character is deleted, including the constants.json that GetDeviceList
                    // writes. Errors such as a missing folder are ignored.
                    try
                    {
                        string rootTheme = Path.Combine(FileHelper.GetAppUserCfgDir(), "themes");
                        string[] filesTheme = Directory.GetFiles(rootTheme);
                        foreach (string item in filesTheme)
                        {
                            if (item.ToUpper().IndexOf("CONSTANTS") > 0)
                            {
                                File.Delete(item);
                            }
                        }
                    }
                    catch 
                    {
                    }
                    #endregion
                }
            }
            return rstrIDs.TrimEnd(',');
        }

        //CR001JSON文件中获取 version是否存变
        private bool IsCascadeVertionLower(string jsonFileFullName)
        {
            // Reads themes\constants.json under the user folder's Config path and keeps the
            // default version when that file is absent.
            string strCascadeVertionFile = FileHelper.GetAppUserFolder()+ "\\Config\\themes\\constants.json";
            string strVertion = sdkConstants.c_VertionDefault;
            if (File.Exists(strCascadeVertionFile))
            {
                var vertionContent = File.ReadAllText(strCascadeVertionFile);
                strVertion = GetVersionTimestamp(vertionContent);
            }

            var cst = new ConstantsModelList();
            var jsonContent = File.ReadAllText(jsonFileFullName);
            if (!string.IsNullOrEmpty(jsonContent))
            {
                cst = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<ConstantsModelList>(jsonContent);
            }
            // An empty or unparsable cascade file counts as lower, so the caller goes on to the
            // save step.
            if (cst == null || cst.Datas == null)
            {
                return true;
            }

            // This is a culture-aware string comparison, not a numeric one: stored "100" against
            // file version "99" gives true, because '1' sorts before '9'. A null file version
            // compares as greater-than, so the result is false.
            return strVertion.CompareTo(cst.version) < 0;
        }

        private void SaveCascadeMetadata2Local(string jsonFileFullName)
        {
        }

        /// <summary>
        /// If the content is JSON with a Timestamp value, the value is normalized through Int64 (a
        /// non-numeric value throws). Otherwise the raw content itself is returned as the version
        /// string.
        /// </summary>
        private string GetVersionTimestamp(string vertionContent)
        {
            string strVertion = vertionContent;
            if (!string.IsNullOrEmpty(vertionContent))
            {
                Hashtable veri = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<Hashtable>(vertionContent);
                if (veri != null && veri["Timestamp"] != null)
                {
                    strVertion = Convert.ToInt64(veri["Timestamp"]).ToString();
                }
            }

            return strVertion;
        }

        //更新Constans完成后，刷新设备列表
        private async void mWorkerUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                await GetDeviceList(sdkConstants.GetClientId());
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message);
            }
        }

        //更新常量数据
        public void UpdateConstsAsync()
        {
            // A call made while the worker is still running is dropped, not queued.
            if (!mWorkerUpdate.IsBusy)
            {
                mWorkerUpdate.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 获取本地Constants级串的Version版本
        /// </summary>
        /// <returns></returns>
        public string GetCascadeVertion(string jsonFileFullName)
        {
            if (File.Exists(jsonFileFullName))
            {
                string jsonCascade = File.ReadAllText(jsonFileFullName);
                var json = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<SELMELIO.Models.ConstantsModelList>(jsonCascade);
                if (json != null && !string.IsNullOrEmpty(json.version))
                {
                    return json.version;
                }
            }

            return sdkConstants.c_VertionDefault;
        }

        /// <summary>
        /// 获取设备级联Constants数据
        /// </summary>
        /// <param name="lstCascadeKey"></param>
        /// <param name="parentHashtable"></param>
        /// <returns></returns>
        public Hashtable GetCascadeKeyHashtable(List<string> lstCascadeKey, Hashtable parentHashtable)
        {
            Hashtable hash = null;
            if (lstCascadeKey == null) { return hash; }
            foreach (string key in lstCascadeKey)
            {
                if (parentHashtable == null)
                {
                    //parentHashtable为null，跳出循环
                    return null;
                }

                if (parentHashtable.ContainsKey(key))
                {
                    hash = parentHashtable;
                    parentHashtable = parentHashtable[key] as Hashtable;
                }
            }

            return hash;
        }

        /// <summary>
        /// Returns CR001's "xl" entries as strings, and the first occurrence of a key wins. It
        /// returns an empty map when the cascade file is missing.
        /// </summary>
        public Dictionary<string, string> GetXDs()
        {
            Dictionary<string, string> dicRtn = new Dictionary<string, string>();
            if (File.Exists(mCascadeFileName))
            {
                string jsonCascade = File.ReadAllText(mCascadeFileName);
                Hashtable h = new Hashtable();
                SELMELIO.Utilities.JsonHelper json = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<SELMELIO.Utilities.JsonHelper>(jsonCascade);
                // Accepts the file either wrapped in a data member or as a bare list, by trying
                // the wrapper first.
                var cst = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<ConstantsModelList>(json != null && json.data != null ? json.data.ToString() : jsonCascade);
                if (cst != null)
                {
                    var cr001 = cst.Datas.Find(a => a.CSID == "CR001");
                    h = cr001.GetProp();
                    if (h != null)
                    {
                        if (h.ContainsKey("xl"))
                        {
                            Hashtable hash_Cool = (Hashtable)h["xl"];
                            foreach (DictionaryEntry pair in hash_Cool)
                            {
                                if (dicRtn.ContainsKey(pair.Key.ToString()) == false)
                                {
                                    dicRtn.Add(pair.Key.ToString(), pair.Value.ToString());
                                }
                            }
                        }
                    }
                }
            }

            return dicRtn;
        }

        /// <summary>
        /// Returns the string entries of CR001["fj"][xdKey], skipping null values. An empty key, a
        /// missing file or an absent path gives an empty map.
        /// </summary>
        public Dictionary<string, string> GetXDCascadeXK(string xdKey)
        {
            Dictionary<string, string> dicRtn = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(xdKey))
            {
                return dicRtn;
            }
            Hashtable hash = new Hashtable();
            if (File.Exists(mCascadeFileName))
            {
                string jsonCascade = File.ReadAllText(mCascadeFileName);
                SELMELIO.Utilities.JsonHelper json = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<SELMELIO.Utilities.JsonHelper>(jsonCascade);
                var cst = SELMELIO.Utilities.JsonHelper.DeserializeJsonToObject<ConstantsModelList>(json != null && json.data != null ? json.data.ToString() : jsonCascade);
                if (cst != null)
                {
                    var cr001 = cst.Datas.Find(a => a.CSID == "CR001");
                    hash = cr001.GetProp();
                    string mctod = "fj";
                    if (hash != null)
                    {
                        // All three levels are checked before the casts below, so a missing fj
                        // table or key leaves the map empty instead of throwing.
                        if (hash.ContainsKey(mctod) && hash[mctod] is Hashtable && ((Hashtable)hash[mctod]).ContainsKey(xdKey))
                        {
                            Hashtable hash_Cool = (Hashtable)hash[mctod];

                            Hashtable hash_Cool_kpdId = (Hashtable)hash_Cool[xdKey];
                            foreach (DictionaryEntry pair in hash_Cool_kpdId)
                            {
                                if (pair.Value == null)
                                {
                                    continue;
                                }
                                if (dicRtn.ContainsKey(pair.Key.ToString()) == false)
                                {
                                    dicRtn.Add(pair.Key.ToString(), pair.Value.ToString());
                                }
                            }
                        }
                    }
                }
            }
            return dicRtn;
        }

        /// <summary>
        /// Public wrapper that GetUpdateConstantIDs also uses for its "sky" lookup.
        /// </summary>
        public object FindKeyValueFromHashtable(string key, Hashtable hashtble)
        {
            return sdkHelper.FindKeyValueFromHashtable(key, hashtble);
        }
    }
}
