using System;
using System.Collections.Generic;
using System.Data;
using SQLite;

namespace SELMELIO.LocalDB
{
    /// <summary>
    /// 以ADO方式访问SQLiteHelper.DataDirectory下的数据库文件，供自写带命名参数SQL的数据访问类使用
    /// </summary>
    public static class DBHelper
    {
        /// <summary>打开指定数据库文件的连接；由调用方释放</summary>
        public static SQLiteConnection GetDBConnect(string dbName)
        {
            return SQLiteHelper.Open(dbName);
        }

        /// <summary>执行INSERT、UPDATE或DELETE，返回受影响的行数</summary>
        public static int ExecuteNonQuery(SQLiteConnection conn, CommandType commandType, string sql, params SQLiteParameter[] parameters)
        {
            CheckCommandType(commandType);
            var cmd = conn.CreateCommand(sql);
            foreach (var parameter in parameters ?? new SQLiteParameter[0])
            {
                cmd.Bind(parameter.ParameterName, parameter.Value);
            }
            return cmd.ExecuteNonQuery();
        }

        /// <summary>执行查询，逐行返回定位在该行的读取器</summary>
        public static IEnumerable<IDataReader> ExecuteReader(SQLiteConnection conn, CommandType commandType, string sql, params SQLiteParameter[] parameters)
        {
            CheckCommandType(commandType);
            var table = SQLiteHelper.ExecuteDataTable(conn, sql, parameters);
            return ReadRows(table);
        }

        /// <summary>执行查询，返回首行首列并转为T，无行时返回default(T)</summary>
        public static T ExecuteReader<T>(SQLiteConnection conn, CommandType commandType, string sql, params SQLiteParameter[] parameters)
        {
            CheckCommandType(commandType);
            var table = SQLiteHelper.ExecuteDataTable(conn, sql, parameters);
            if (table.Rows.Count == 0 || table.Columns.Count == 0)
            {
                return default(T);
            }
            return table.Rows[0][0].ConvertTo<T>();
        }

        /// <summary>提交连接上打开的事务（如有）</summary>
        public static void CommitTransaction(SQLiteConnection conn)
        {
            if (conn.IsInTransaction)
            {
                conn.Commit();
            }
        }

        private static IEnumerable<IDataReader> ReadRows(DataTable table)
        {
            using (var reader = table.CreateDataReader())
            {
                while (reader.Read())
                {
                    yield return reader;
                }
            }
        }

        private static void CheckCommandType(CommandType commandType)
        {
            if (commandType != CommandType.Text)
            {
                throw new NotSupportedException("SQLite runs text commands only.");
            }
        }
    }

    public static class DBExtensions
    {
        /// <summary>把列值转为T；null和DBNull返回default(T)</summary>
        public static T ConvertTo<T>(this object value)
        {
            if (value == null || value is DBNull)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type);
        }
    }
}
