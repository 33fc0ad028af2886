using System;
using RalraRex.DatabaseV2;

namespace RalraRex.Utilities
{
    /// <summary>
    /// Local key/value pairs, kept in the same store as the settings and never imported from the
    /// server.
    /// </summary>
    public static class KVStore
    {
        public enum KVKey { switchToHTTPDone, CLIENT_INDEX_COMPLETE, SYNC_STATUS, manualBackupPause, manualBackupResume, TokenType, RiskFilesSent }

        public class KVItem
        {
            public string Value = "";

            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Value is "" when the key is unset or the store cannot be read.
        /// </summary>
        public static KVItem GetValue(KVKey key)
        {
            KVItem item = new KVItem();
            try
            {
                object value = StandardQueries.executeScalar("SELECT value FROM kvstore WHERE name=@p0", DB.settings, key.ToString());
                if (value != null && value != DBNull.Value)
                    item.Value = value.ToString();
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.log);
            }
            return item;
        }

        public static void SetValue(KVKey key, string value)
        {
            try
            {
                StandardQueries.executeNonQuery("INSERT OR REPLACE INTO kvstore(name, value) VALUES(@p0, @p1)", DB.settings, key.ToString(), value ?? "");
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.log);
            }
        }
    }
}
