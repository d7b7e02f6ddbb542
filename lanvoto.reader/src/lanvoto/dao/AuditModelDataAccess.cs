/*
 * Reads and writes audit records in the local SQLite database through the shared connection
 * SQLiteHelper.SqliteConn. The single and batch insert and update methods do nothing on null or
 * empty input rather than throwing. Deletion logs any exception and swallows it. The query methods
 * bind their arguments into SQL built on AuditModel.TableName and pass the returned list through
 * DataTableToIList, which copies the non-null rows into an AuditModelList. The count method uses a
 * LINQ query over the table instead of raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.Logs;
using SELMELIO.Models;
using SELMELIO.LocalDB;

namespace lanvoto.dao
{
	class AuditModelDataAccess
	{
        /// <summary>
        /// 根据tbid 查询资源数 
        /// </summary>
        /// <param name="strTbid"></param>
        /// <returns></returns>
        public int GetResourcesCountByTbid(string strTbid)
        {
            // Counts only this book's rows whose State is anything other than AuditState.OnLocal.
            return (from item in SQLiteHelper.SqliteConn.Table<AuditModel>()
                where item.TbId == strTbid && item.State != (int)(AuditState.OnLocal)
                select item).Count();
        }
        public void DelAuditData(string objId, int objType)
        {
            try
            {
                // Parameters bind in order: objId fills ObjectId and objType fills ObjectType.
                string sql = "DELETE FROM " + AuditModel.TableName + " WHERE ObjectId = ? and ObjectType = ?";
                SQLiteHelper.SqliteConn.Execute(sql, objId, objType);
            }
            catch (Exception ex)
            {
                // The error is only logged, so callers get no sign that the delete failed.
                LogHelper.Instance.Error("删除(DelAuditData)出错：" + ex.Message);
            }
        }

        public void Insert(AuditModel audit)
		{
			// A null audit is silently ignored, and nothing is written.
			if (audit == null)
			{
				return;
			}
            SQLiteHelper.SqliteConn.Insert(audit);
		}

		public void InsertAuditModels(AuditModelList auditList)
		{
			// Returning early on an empty list skips the database call entirely.
			if (auditList == null || auditList.Count == 0)
			{
				return;
			}

            SQLiteHelper.SqliteConn.InsertAll(auditList);
		}

		public void Update(AuditModel audit)
        {
			if (audit == null)
			{
				return;
			}
            SQLiteHelper.SqliteConn.Update(audit);
        }

		public void Updates(AuditModelList auditList)
		{
			if (auditList == null || auditList.Count == 0)
			{
				return;
			}
            SQLiteHelper.SqliteConn.UpdateAll(auditList);
		}

        /// <summary>
        /// 根据页码打开教材资源列表
        /// </summary>
        /// <param name="strTbid">tbid</param>
        /// <param name="nPageNum">页码</param>
        /// <returns></returns>
		public AuditModelList GetAuditResListByPageNum(string strTbid, int nPageNum)
		{
            // Rows with ObjectType 1 are excluded, and ordering by ObjectId keeps the result order
            // stable between calls.
            string querySql = "SELECT * FROM " + AuditModel.TableName + " WHERE TbId = ? and ObjectType<>1 AND page_num = ? ORDER BY ObjectId";
            List<AuditModel> resModelList = SQLiteHelper.SqliteConn.Query<AuditModel>(querySql, strTbid, nPageNum);
            return DataTableToIList(resModelList);
		}

        public AuditModelList GetAuditResListByPageNum(string strTbid, int nPageNum, int nPageNumEnd)
        {
            // The IN clause matches the two page numbers exactly rather than as a range: with 3
            // and 5, page 4 is not returned.
            string querySql = "SELECT * FROM " + AuditModel.TableName + " WHERE TbId = ? and ObjectType<>1 AND page_num in(?,?) ORDER BY ObjectId";
            List<AuditModel> resModelList = SQLiteHelper.SqliteConn.Query<AuditModel>(querySql, strTbid, nPageNum.ToString(), nPageNumEnd.ToString());
            return DataTableToIList(resModelList);
        }

        public AuditModel GetAuditModel(string objId, int objType)
        {
            string querySql = "SELECT * FROM " + AuditModel.TableName + " WHERE ObjectId = ? and ObjectType = ?"; ;
            return SQLiteHelper.SqliteConn.FindWithQuery<AuditModel>(querySql, objId, objType);
        }

        public AuditModelList GetAllByTbid(string strTbid)
        {
            // Unlike the page queries, this one applies no ObjectType or State filter.
            string querySql = "SELECT * FROM " + AuditModel.TableName + " WHERE TbId = ?";
            List<AuditModel> resModelList = SQLiteHelper.SqliteConn.Query<AuditModel>(querySql, strTbid);
            return DataTableToIList(resModelList);
        }

        private AuditModelList DataTableToIList(List<AuditModel> retList)
        {
            AuditModelList auditModelList = new AuditModelList();
            // A null input gives null, not an empty list, and null elements are dropped.
            if (retList == null)
            {
                return null;
            }

            foreach (AuditModel audit  in retList)
            {
                if (audit != null)
                {
                    auditModelList.Add(audit);
                }
            }
            return auditModelList;
        }
    }
}
