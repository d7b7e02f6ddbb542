using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.LocalDB;
using SQLite;

namespace lanvoto.utility.QueryCondition
{
    /// <summary>
    /// Queries on one table of the local database by a condition on the model. The condition runs on the loaded
    /// rows (it may use properties that are not columns); changes find their rows by rowid, as the tables have no key.
    /// </summary>
    public static class DAO<T> where T : new()
    {
        private static readonly object mLock = new object();

        /// <summary>The connection T's table was last made sure of (a new database gets its own).</summary>
        private static SQLiteConnection mPrepared;

        private static SQLiteConnection Conn
        {
            get
            {
                var conn = SQLiteHelper.SqliteConn;
                if (conn != mPrepared)
                {
                    conn.CreateTable<T>();
                    mPrepared = conn;
                }
                return conn;
            }
        }

        public static T FindFirstBy(Func<T, bool> condition)
        {
            lock (mLock)
            {
                return Conn.Table<T>().ToList().FirstOrDefault(condition);
            }
        }

        public static long LongCount(Func<T, bool> condition)
        {
            lock (mLock)
            {
                return Conn.Table<T>().ToList().LongCount(condition);
            }
        }

        /// <summary>Deletes the rows the condition holds for; returns how many.</summary>
        public static int DeleteBy(Func<T, bool> condition)
        {
            lock (mLock)
            {
                var conn = Conn;
                var matched = Rows(conn).Where(r => condition(r.Item2)).ToList();
                matched.ForEach(r => conn.Execute("DELETE FROM \"" + conn.GetMapping<T>().TableName + "\" WHERE rowid = ?", r.Item1));
                return matched.Count;
            }
        }

        /// <summary>Changes the rows the condition holds for; returns how many.</summary>
        public static int UpdateBy(Func<T, bool> condition, Action<T> change)
        {
            lock (mLock)
            {
                var conn = Conn;
                var map = conn.GetMapping<T>();
                string sql = "UPDATE \"" + map.TableName + "\" SET " + string.Join(", ", map.Columns.Select(c => "\"" + c.Name + "\" = ?")) + " WHERE rowid = ?";
                var matched = Rows(conn).Where(r => condition(r.Item2)).ToList();
                foreach (var row in matched)
                {
                    change(row.Item2);
                    conn.Execute(sql, map.Columns.Select(c => c.GetValue(row.Item2)).Concat(new object[] { row.Item1 }).ToArray());
                }
                return matched.Count;
            }
        }

        public static void Insert(T row)
        {
            lock (mLock)
            {
                Conn.Insert(row);
            }
        }

        /// <summary>The rows with their rowid (the tables have no key of their own).</summary>
        private static List<Tuple<long, T>> Rows(SQLiteConnection conn)
        {
            string table = "\"" + conn.GetMapping<T>().TableName + "\"";
            var ids = conn.QueryScalars<long>("SELECT rowid FROM " + table + " ORDER BY rowid");
            var rows = conn.Query<T>("SELECT * FROM " + table + " ORDER BY rowid");
            return ids.Zip(rows, Tuple.Create).ToList();
        }
    }
}
