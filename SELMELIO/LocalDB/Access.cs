using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using SELMELIO.LocalDB.DBUtility;
using SELMELIO.Logs;

namespace SELMELIO.LocalDB.Access
{
    /// <summary>SQL with named values (DBEntityRow) on the shared database (SQLiteHelper.SqliteConn).</summary>
    public class BaseSQLiteStore
    {
        public const string DATETIMEFORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Counts the statements run through the store.</summary>
        public int Generation { get; private set; }

        public DBEntityRow NewParams
        {
            get { return new DBEntityRow(); }
        }

        /// <summary>
        /// The query's rows as items of the list type T (a List of a mapped model; columns matched by name),
        /// from row start on, count rows (0: all).
        /// </summary>
        public T Fill<T>(string sql, int start, int count) where T : IList, new()
        {
            var conn = SQLiteHelper.SqliteConn;
            var rows = conn.Query(conn.GetMapping(typeof(T).BaseType.GetGenericArguments()[0]), sql).Skip(start);
            var list = new T();
            foreach (object row in count > 0 ? rows.Take(count) : rows)
            {
                list.Add(row);
            }
            return list;
        }

        /// <summary>Runs a statement with the named values; returns the rows changed.</summary>
        public int Execute(string sql, DBEntityRow parm)
        {
            Generation++;
            return DBHelper.ExecuteNonQuery(SQLiteHelper.SqliteConn, CommandType.Text, sql, parm?.Parameters.ToArray());
        }
    }

    /// <summary>The store of the BookInfo table.</summary>
    public class BookInfoLocalStore : BaseSQLiteStore
    {
        public static BookInfoLocalStore Instance { get; } = new BookInfoLocalStore();
    }

    public static class PreCommitTypes
    {
        public enum Types
        {
            Insert
        }
    }

    public static class PreCommitHelper
    {
        /// <summary>
        /// Runs the target's method (found by name and parameter types) in one transaction; a failure is logged
        /// with the store generation, commit type and table.
        /// </summary>
        public static void Invoke(int generation, string type, string schema, object target, string method, Type[] types, object[] args)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
            try
            {
                SQLiteHelper.SqliteConn.RunInTransaction(() => info.Invoke(target, args));
            }
            catch (Exception ex)
            {
                LogHelper.Instance.Error("Pre-commit " + type + " on " + schema + " (generation " + generation + ") failed: " + ex);
            }
        }
    }
}

namespace SELMELIO.LocalDB.DBUtility
{
    /// <summary>The named values of one statement: Set("id", v) binds @id.</summary>
    public class DBEntityRow
    {
        public List<SQLiteParameter> Parameters { get; } = new List<SQLiteParameter>();

        public void Set(string name, object value)
        {
            Parameters.Add(new SQLiteParameter("@" + name, value));
        }
    }
}
