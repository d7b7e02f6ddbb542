namespace SELMELIO.LocalDB
{
    /// <summary>
    /// A named value for a SQL statement, e.g. new SQLiteParameter("@FD_ID", id).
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
