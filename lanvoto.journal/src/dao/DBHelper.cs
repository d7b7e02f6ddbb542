/*
 * 期刊库的本地数据库访问：经sqlite-net打开SELMELIO.LocalDB.SQLiteHelper的SQLite文件。
 * Connection为共享连接(Table/Query)，GetConnection为using块另开连接；两者都建好期刊表(以ID列为键)。
 */
using System.Collections;
using System.Collections.Generic;
using SELMELIO.LocalDB;
using SELMELIO.Models;
using SQLite;

namespace lanvoto.dao
{
    internal static class DBHelper
    {
        public static readonly DBConnection Connection = new DBConnection();
    }

    internal class DBConnection
    {
        /// <summary>在数据库文件上打开新连接，由调用方释放</summary>
        public SQLiteConnection GetConnection()
        {
            // 先由共享连接建好数据库的表
            Prepare(SQLiteHelper.SqliteConn);
            return Prepare(SQLiteHelper.Open(SQLiteHelper.DefaultDbName));
        }

        public TableQuery<T> Table<T>() where T : new()
        {
            return Prepare(SQLiteHelper.SqliteConn).Table<T>();
        }

        public List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            return Prepare(SQLiteHelper.SqliteConn).Query<T>(sql, args);
        }

        private static SQLiteConnection Prepare(SQLiteConnection conn)
        {
            // 传输代码用双引号写文本值(tbId="…")，让此SQLite版本接受
            int dqs;
            SQLitePCL.raw.sqlite3_db_config(conn.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 1, out dqs);
            conn.CreateTable<JournalModel>(CreateFlags.ImplicitPK);
            conn.CreateTable<TransferJournalModel>();
            return conn;
        }
    }

    internal static class DBExtensions
    {
        public static int InsertOrReplaceAll(this SQLiteConnection conn, IEnumerable objects)
        {
            return conn.InsertAll(objects, "OR REPLACE");
        }

        public static int Update<T>(this TableQuery<T> table, T obj)
        {
            return table.Connection.Update(obj);
        }
    }
}
