using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.LocalDB;
using SQLite;

namespace lanvoto.utility.QueryCondition
{
    /// <summary>
    /// Queries on one table of the local database by a condition on the model. The condition runs on the loaded
    /// rows (it may use properties that are not columns); a change rewrites the table, as the tables have no key.
    /// </summary>
    public static class DAO<T> where T : new()
    {
        private static readonly object mLock = new object();

        private static SQLiteConnection Conn
        {
            get
            {
                var conn = SQLiteHelper.SqliteConn;
                conn.CreateTable<T>();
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
                var rows = Conn.Table<T>().ToList();
                int count = rows.RemoveAll(r => condition(r));
                if (count > 0)
                {
                    Rewrite(rows);
                }
                return count;
            }
        }

        /// <summary>Changes the rows the condition holds for; returns how many.</summary>
        public static int UpdateBy(Func<T, bool> condition, Action<T> change)
        {
            lock (mLock)
            {
                var rows = Conn.Table<T>().ToList();
                var matched = rows.Where(condition).ToList();
                matched.ForEach(change);
                if (matched.Count > 0)
                {
                    Rewrite(rows);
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

        private static void Rewrite(List<T> rows)
        {
            var conn = Conn;
            conn.RunInTransaction(() =>
            {
                conn.DeleteAll<T>();
                conn.InsertAll(rows, false);
            });
        }
    }
}
