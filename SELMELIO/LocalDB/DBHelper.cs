using System;
using System.Collections.Generic;
using System.Data;
using SQLite;

namespace SELMELIO.LocalDB
{
    /// <summary>
    /// ADO-style access to a database file in SQLiteHelper.DataDirectory, for the data-access classes
    /// that write their own SQL with named parameters.
    /// </summary>
    public static class DBHelper
    {
        /// <summary>Opens a connection on the named database file; the caller disposes it.</summary>
        public static SQLiteConnection GetDBConnect(string dbName)
        {
            return SQLiteHelper.Open(dbName);
        }

        /// <summary>Runs an INSERT, UPDATE or DELETE and returns the number of rows changed.</summary>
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

        /// <summary>Runs a query and yields a reader positioned on each row in turn.</summary>
        public static IEnumerable<IDataReader> ExecuteReader(SQLiteConnection conn, CommandType commandType, string sql, params SQLiteParameter[] parameters)
        {
            CheckCommandType(commandType);
            var table = SQLiteHelper.ExecuteDataTable(conn, sql, parameters);
            return ReadRows(table);
        }

        /// <summary>Runs a query and returns the first column of the first row as T, or default(T) when there is no row.</summary>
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

        /// <summary>Commits the transaction open on the connection, if any.</summary>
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
        /// <summary>Converts a column value to T; null and DBNull give default(T).</summary>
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
