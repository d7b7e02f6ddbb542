/*
 * Counts how often a user has acted on an item, keyed by item id plus user id, through one
 * data-access object. It also builds open-book activity payloads. SaveRecord is the main entry
 * point: it either bumps the stored click_num of an existing row or inserts a new row with a count
 * of 1. In both cases it then calls SendDbRecordToWeb. UploadOpenBookInfo does its work on a
 * background thread that builds a JSON payload and writes it to the local debug output.
 */
using SELMELIO.Data;
using SELMELIO.Logs;
using SELMELIO.Threading;
using SELMELIO.Utilities;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;

namespace SELMELIO.SelvaRa.Common
{
    /// <summary>
    /// 操作记录帮助类
    /// </summary>
    public class OperateRecordHelper
    {
        /// <summary>
        /// Taken from the static Instance when the helper is constructed. Every data call in this
        /// class goes through it.
        /// </summary>
        private OperateRecordsDataAccess mOperateRecords = OperateRecordsDataAccess.Instance;

        /// <summary>
        /// 发送操作id至web服务器
        /// </summary>
        public void SendDbRecordToWeb(string id, string userId, string type) {
        }

        public void UploadOpenBookInfo(string bookId, string userid, string userOrg, string active_type = "", bool isOpenBook=true)
        {
            try
            {
                // Background thread, so the caller returns at once. The thread does not keep the
                // process alive at exit. The surrounding catch only covers creating and starting
                // the thread, not the work inside it.
                Thread thread = new Thread(() => {
                    LocalDebugHelper.WriteLine("UploadOpenBookInfo");
                    string sso_user_id = StringUtility.Uri2GuidString(userid);
                    // Example: isOpenBook false with active_type "" gives "3". active_type "5"
                    // gives "5". A null active_type is not equal to "", so it replaces the value
                    // with null.
                    string activeType = isOpenBook ? "2" : "3";
                    if (active_type != "")
                    {
                        activeType = active_type;
                    }
                    string data = JsonHelper.Struct2Json(new
                    {
                        book_id = bookId,
                        userid = sso_user_id,
                        org_codes = userOrg,
                        op_time = TimeUtility.Instance.GetCurrentTime(),
                        tag = 1,
                        active_type = activeType
                    });
                    LocalDebugHelper.WriteLine("UploadOpenBookInfo:"+ data);
                }) { IsBackground = true };
                thread.Start();
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// 判断数据库中是否存在记录
        /// </summary>
        public bool IsExist(string id, string userId)
        {
            // Any row count above zero counts as existing, including duplicate rows.
            return mOperateRecords.GetRecord(id, userId).Count > 0;
        }

        /// <summary>
        /// 获取点击次数
        /// </summary>
        public int GetRecordClickCount(string id, string userId)
        {
            var records = mOperateRecords.GetRecord(id, userId);
            // Only the first row's click_num is used. The (int) cast is an unboxing, so the stored
            // value must be a boxed int.
            return records.Count > 0 ? (int)records.ToList()[0]["click_num"] : 0;
        }

        /// <summary>
        /// 删除数据库记录
        /// </summary>
        public void DeleteRecord(string id, string userId)
        {
            mOperateRecords.DeleteRecord(id, userId);
        }

        /// <summary>
        /// 插入数据表记录
        /// </summary>
        public void InsertRecord(string id, string userId, string type, int num)
        {
            mOperateRecords.InsertRecord(id, userId, type, num);
        }

        /// <summary>
        /// 更新数据表记录
        /// </summary>
        public void UpdateRecord(string id, string userId, string type, int num)
        {
            mOperateRecords.UpdateRecord(id, userId, type, num);
        }

        /// <summary>
        /// 更新数据表记录
        /// </summary>
        public void UpdateRecord(string id, string userId, int num)
        {
            mOperateRecords.UpdateRecord(id, userId, num);
        }

        /// <summary>
        /// 保存操作记录
        /// </summary>
        public void SaveRecord(string id, string userId, string type)
        {
            if (IsExist(id, userId))
            {
                int num = GetRecordClickCount(id, userId) + 1;
                // Example: a stored click_num of 4 is written back as 5. This overload takes no
                // type, so a row's type is set only when it is first inserted.
                UpdateRecord(id, userId, num);
                SendDbRecordToWeb(id, userId, type);
            }
            else
            {
                InsertRecord(id, userId, type, 1);
                SendDbRecordToWeb(id, userId, type);
            }
        }
    }
}
