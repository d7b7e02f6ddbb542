using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SELMELIO.Models;
using SQLite;

namespace SELMELIO.LocalDB
{
    /// <summary>
    /// 阅读器的本地数据库：一个SQLite文件（DataDirectory下的DataBase.db），含教材、章节、资源、传输、书签和用户资源表。
    /// SqliteConn首次使用时打开，并创建缺少的表
    /// </summary>
    public static class SQLiteHelper
    {
        public const string DefaultDbName = "DataBase.db";

        private static readonly object mLock = new object();
        private static string mDataDirectory;
        private static SQLiteConnection mConn;

        /// <summary>
        /// 数据库文件所在目录，默认为%APPDATA%\SELMELIO；设置时关闭已打开的连接
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                return mDataDirectory ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SELMELIO");
            }
            set
            {
                lock (mLock)
                {
                    Close();
                    mDataDirectory = value;
                }
            }
        }

        /// <summary>共享数据库文件的完整路径</summary>
        public static string DbPath
        {
            get { return Path.Combine(DataDirectory, DefaultDbName); }
        }

        /// <summary>共享连接（线程安全，由SQLite串行化）</summary>
        public static SQLiteConnection SqliteConn
        {
            get
            {
                lock (mLock)
                {
                    if (mConn == null)
                    {
                        mConn = Open(DefaultDbName);
                        CreateTables(mConn);
                    }
                    return mConn;
                }
            }
        }

        /// <summary>打开DataDirectory下数据库文件的连接，目录和文件不存在时创建</summary>
        public static SQLiteConnection Open(string dbName)
        {
            Directory.CreateDirectory(DataDirectory);
            return new SQLiteConnection(Path.Combine(DataDirectory, dbName),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
        }

        /// <summary>关闭共享连接；下次使用SqliteConn时重新打开</summary>
        public static void Close()
        {
            lock (mLock)
            {
                if (mConn != null)
                {
                    mConn.Close();
                    mConn = null;
                }
            }
        }

        private static void CreateTables(SQLiteConnection conn)
        {
            conn.CreateTable<TextbookModel>();
            conn.CreateTable<ChaptersModel>();
            conn.CreateTable<ResourcesModel>();
            conn.CreateTable<ResourceInfoModel>();
            conn.CreateTable<TransferTextbookModel>();
            conn.CreateTable<TransferChapterModel>();
            conn.CreateTable<UserResourceModel>();
            conn.CreateTable<BookMarkModel>();
            conn.CreateTable<ConstantsModel>();
            conn.CreateTable<TextBookInfoModel>();
            conn.CreateTable<OpenBookHistoryModel>();
            conn.CreateTable<TopicResourceModel>();
            conn.CreateTable<OperateRecordModel>();
            conn.CreateTable<DownloadRecordTextbookModel>();
            conn.CreateTable<AuditModel>();
            conn.Execute("CREATE TABLE IF NOT EXISTS UpdateTextbook (Id varchar, OldVersion varchar, DownloadVersion varchar, Level varchar, RelVerDate varchar, StopDate varchar, LastestTime varchar)");
        }

        /// <summary>
        /// 执行查询，以DataTable返回结果行。每个参数为SQLiteParameter（按名称绑定）或普通值（依次绑定到'?'）
        /// </summary>
        public static DataTable ExecuteDataTable(SQLiteConnection conn, string sql, params object[] args)
        {
            var table = new DataTable();
            var stmt = SQLite3.Prepare2(conn.Handle, sql);
            try
            {
                Bind(stmt, args);
                int count = SQLite3.ColumnCount(stmt);
                for (int i = 0; i < count; i++)
                {
                    string name = SQLite3.ColumnName16(stmt, i);
                    table.Columns.Add(table.Columns.Contains(name) ? name + i : name, typeof(object));
                }
                SQLite3.Result result;
                while ((result = SQLite3.Step(stmt)) == SQLite3.Result.Row)
                {
                    var values = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        values[i] = ReadColumn(stmt, i);
                    }
                    table.Rows.Add(values);
                }
                if (result != SQLite3.Result.Done)
                {
                    throw SQLiteException.New(result, SQLite3.GetErrmsg(conn.Handle));
                }
            }
            finally
            {
                SQLite3.Finalize(stmt);
            }
            return table;
        }

        private static void Bind(SQLitePCL.sqlite3_stmt stmt, object[] args)
        {
            if (args == null)
            {
                return;
            }
            int position = 1;
            foreach (object arg in args)
            {
                var parameter = arg as SQLiteParameter;
                int index = parameter == null ? position++ : SQLite3.BindParameterIndex(stmt, parameter.ParameterName);
                object value = parameter == null ? arg : parameter.Value;
                if (index <= 0)
                {
                    throw new ArgumentException("The statement has no parameter " + parameter.ParameterName + ".");
                }
                if (value == null || value is DBNull)
                {
                    SQLite3.BindNull(stmt, index);
                }
                else if (value is bool)
                {
                    SQLite3.BindInt(stmt, index, (bool)value ? 1 : 0);
                }
                else if (value is int || value is long || value is short || value is byte || value is uint || value is Enum)
                {
                    SQLite3.BindInt64(stmt, index, Convert.ToInt64(value));
                }
                else if (value is double || value is float || value is decimal)
                {
                    SQLite3.BindDouble(stmt, index, Convert.ToDouble(value));
                }
                else if (value is byte[])
                {
                    var bytes = (byte[])value;
                    SQLite3.BindBlob(stmt, index, bytes, bytes.Length, new IntPtr(-1));
                }
                else if (value is DateTime)
                {
                    SQLite3.BindText(stmt, index, ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss"), -1, new IntPtr(-1));
                }
                else
                {
                    SQLite3.BindText(stmt, index, value.ToString(), -1, new IntPtr(-1));
                }
            }
        }

        private static object ReadColumn(SQLitePCL.sqlite3_stmt stmt, int index)
        {
            switch (SQLite3.ColumnType(stmt, index))
            {
                case SQLite3.ColType.Integer:
                    return SQLite3.ColumnInt64(stmt, index);
                case SQLite3.ColType.Float:
                    return SQLite3.ColumnDouble(stmt, index);
                case SQLite3.ColType.Blob:
                    return SQLite3.ColumnByteArray(stmt, index);
                case SQLite3.ColType.Null:
                    return DBNull.Value;
                default:
                    return SQLite3.ColumnString(stmt, index);
            }
        }
    }
}
