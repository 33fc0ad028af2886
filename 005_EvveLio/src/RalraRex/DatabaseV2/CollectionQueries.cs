using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Data.Sqlite;

namespace RalraRex.DatabaseV2
{
    public static class CollectionQueries
    {
        /// <summary>
        /// One new rowType per row, each column set on the field or property of the same name
        /// (public or not); columns with no such member, and nulls, are left at their defaults.
        /// </summary>
        public static List<object> GetQueryResult(string sql, DB db, Type rowType)
        {
            const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            List<object> rows = new List<object>();
            using (SqliteConnection connection = Connections.open(db))
            using (SqliteCommand command = Connections.command(connection, sql, new object[0]))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    object row = Activator.CreateInstance(rowType, true);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.IsDBNull(i)) { continue; }
                        string name = reader.GetName(i);
                        FieldInfo field = rowType.GetField(name, members);
                        PropertyInfo property = rowType.GetProperty(name, members);
                        if (field != null)
                            field.SetValue(row, Convert.ChangeType(reader.GetValue(i), field.FieldType));
                        else if (property != null && property.CanWrite)
                            property.SetValue(row, Convert.ChangeType(reader.GetValue(i), property.PropertyType), null);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
