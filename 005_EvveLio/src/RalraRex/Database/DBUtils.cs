namespace RalraRex.Database
{
    public static class DBUtils
    {
        /// <summary>
        /// Doubles single quotes for use inside a '...' SQL literal.
        /// </summary>
        public static string sqliteEscapeString(string value)
        {
            return (value ?? "").Replace("'", "''");
        }
    }
}
