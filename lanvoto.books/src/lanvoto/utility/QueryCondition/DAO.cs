using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIO.LocalDB;
using SQLite;

namespace lanvoto.utility.QueryCondition
{
    /// <summary>
    /// 按模型上的条件查询本地数据库的一张表。条件在读出的行上执行(可用非列属性)；
    /// 表没有主键，修改时按rowid找到行
    /// </summary>
    public static class DAO<T> where T : new()
    {
        private static readonly object mLock = new object();

        /// <summary>上次确认过T表的连接(新数据库另行确认)</summary>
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

        /// <summary>删除符合条件的行，返回行数</summary>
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

        /// <summary>修改符合条件的行，返回行数</summary>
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

        /// <summary>带rowid的行(表本身没有主键)</summary>
        private static List<Tuple<long, T>> Rows(SQLiteConnection conn)
        {
            string table = "\"" + conn.GetMapping<T>().TableName + "\"";
            var ids = conn.QueryScalars<long>("SELECT rowid FROM " + table + " ORDER BY rowid");
            var rows = conn.Query<T>("SELECT * FROM " + table + " ORDER BY rowid");
            return ids.Zip(rows, Tuple.Create).ToList();
        }
    }
}
