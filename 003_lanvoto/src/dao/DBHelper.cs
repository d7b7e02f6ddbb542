/*
 * The journal library's access to the local database: the SQLite file of SELMELIO.LocalDB.SQLiteHelper
 * through sqlite-net. Connection is the shared connection (Table/Query); GetConnection opens a new one
 * for a using block. Both know the journal tables, keyed by their ID column.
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
        /// <summary>Opens a new connection on the database file; the caller disposes it.</summary>
        public SQLiteConnection GetConnection()
        {
            // the shared connection creates the database's tables first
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
            // The transfer code writes text values in double quotes (tbId="…"): let this SQLite build take them.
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
