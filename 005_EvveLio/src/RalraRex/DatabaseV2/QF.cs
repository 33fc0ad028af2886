namespace RalraRex.DatabaseV2
{
    /// <summary>
    /// Query fragments.
    /// </summary>
    public static class QF
    {
        /// <summary>
        /// SELECT columns FROM table [WHERE where] [extra], where extra is e.g. an ORDER BY or LIMIT.
        /// </summary>
        public static string select(string table, string columns, string where, string extra)
        {
            string sql = "SELECT " + columns + " FROM " + table;
            if (!string.IsNullOrEmpty(where))
                sql += " WHERE " + where;
            if (!string.IsNullOrEmpty(extra))
                sql += " " + extra;
            return sql;
        }
    }
}
