namespace SELMELIO.LocalDB
{
    /// <summary>
    /// SQL语句的命名参数，如new SQLiteParameter("@FD_ID", id)
    /// </summary>
    public class SQLiteParameter
    {
        public SQLiteParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }
}
