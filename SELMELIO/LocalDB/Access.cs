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
    /// <summary>在共享数据库（SQLiteHelper.SqliteConn）上执行带命名参数（DBEntityRow）的SQL</summary>
    public class BaseSQLiteStore
    {
        public const string DATETIMEFORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>经此存储执行的语句计数</summary>
        public int Generation { get; private set; }

        public DBEntityRow NewParams
        {
            get { return new DBEntityRow(); }
        }

        /// <summary>
        /// 查询结果行转为列表类型T的项（映射模型的List，按列名匹配），从第start行起取count行（0：全部）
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

        /// <summary>用命名参数执行语句；返回受影响的行数</summary>
        public int Execute(string sql, DBEntityRow parm)
        {
            Generation++;
            return DBHelper.ExecuteNonQuery(SQLiteHelper.SqliteConn, CommandType.Text, sql, parm?.Parameters.ToArray());
        }
    }

    /// <summary>BookInfo表的存储</summary>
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
        /// 在一个事务中执行目标对象的方法（按名称和参数类型查找）；失败时记录存储计数、提交类型和表名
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
    /// <summary>一条语句的命名参数：Set("id", v)绑定@id</summary>
    public class DBEntityRow
    {
        public List<SQLiteParameter> Parameters { get; } = new List<SQLiteParameter>();

        public void Set(string name, object value)
        {
            Parameters.Add(new SQLiteParameter("@" + name, value));
        }
    }
}
