using System;
using System.Collections.Generic;
using System.IO;
using RalraRex.Database;
using RalraRex.DatabaseV2;

namespace RalraRex.Utilities
{
    public static class Utils
    {
        private class JournalFolder
        {
            public string path = "";
        }

        /// <summary>
        /// Opens in the file manager the local folder that a storage resource id stands for: the
        /// sync folder's root, or a folder in its journal ("{syncfolder}\..."). Unknown ids and
        /// missing folders open nothing.
        /// </summary>
        public static void shellOpenFolderByResourceId(string resourceId)
        {
            try
            {
                string folder = null;
                if (resourceId == Settings.cachedSettings.SyncRootResourceId)
                {
                    folder = Settings.cachedSettings.SyncFolderPath;
                }
                else
                {
                    List<object> rows = CollectionQueries.GetQueryResult(QF.select("file_journal", "path || fileName AS path", "resourceId='" + DBUtils.sqliteEscapeString(resourceId) + "' AND length(hash)=0", "LIMIT 1"), DB.file_cache, typeof(JournalFolder));
                    if (rows.Count > 0)
                    {
                        folder = ((JournalFolder)rows[0]).path.Replace("{syncfolder}", Settings.cachedSettings.SyncFolderPath);
                    }
                }
                if (!string.IsNullOrEmpty(resourceId) && Directory.Exists(folder))
                {
                    Website.LaunchWebsite(folder);
                }
                else
                {
                    Logger.logMessage("open folder: no local folder for resource " + resourceId, Logger.LogFile.APP);
                }
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }
        }
    }
}
