using System;
using System.Collections.Generic;
using System.Threading;
using EvveLio.Request.RequestObjects;
using RalraRex.DatabaseV2;

namespace RalraRex.Sync
{
    /// <summary>
    /// The sync folder's four queues, kept as tables in the file_cache store so that they outlive
    /// the process: files to upload and local folder actions go up (UpQueueProcessor), files to
    /// download and server-side actions come down (DownQueueProcessor). Items come out in the
    /// order they were added; one that is already waiting is not added twice.
    /// </summary>
    public class QueueMarshall : IDisposable
    {
        private const string SCHEMA = "CREATE TABLE IF NOT EXISTS upload_queue(id INTEGER PRIMARY KEY AUTOINCREMENT, path TEXT NOT NULL UNIQUE, initiator TEXT);"
            + "CREATE TABLE IF NOT EXISTS outgoing_actions(id INTEGER PRIMARY KEY AUTOINCREMENT, resourceType TEXT, actionType TEXT, path TEXT, newPath TEXT, resourceId TEXT, initiator TEXT);"
            + "CREATE TABLE IF NOT EXISTS download_queue(id INTEGER PRIMARY KEY AUTOINCREMENT, resourceId TEXT, parentResourceId TEXT, size INTEGER, name TEXT, checksum TEXT, microtime DOUBLE, initiator TEXT);"
            + "CREATE TABLE IF NOT EXISTS incoming_actions(id INTEGER PRIMARY KEY AUTOINCREMENT, resourceId TEXT, parentResourceId TEXT, name TEXT, resourceType TEXT, actionType TEXT, microtime DOUBLE, size INTEGER, checksum TEXT, sourcePath TEXT, destinationPath TEXT, initiator TEXT);";
        /// <summary>Past this many waiting uploads and outgoing actions the indexer pauses.</summary>
        private const int INDEXER_WAIT_LENGTH = 100;

        /// <summary>Set whenever something is queued for the processor of that side.</summary>
        internal static readonly AutoResetEvent upQueueChanged = new AutoResetEvent(false);
        internal static readonly AutoResetEvent downQueueChanged = new AutoResetEvent(false);

        private Initiator _initiator;

        public QueueMarshall(Initiator initiator)
        {
            _initiator = initiator;
            StandardQueries.executeNonQuery(SCHEMA, DB.file_cache);
        }

        public void clearAllQueues()
        {
            StandardQueries.executeNonQuery("DELETE FROM upload_queue; DELETE FROM outgoing_actions; DELETE FROM download_queue; DELETE FROM incoming_actions;", DB.file_cache);
        }

        public bool indexerShouldWait()
        {
            return StandardQueries.executeScalarInt("SELECT (SELECT COUNT(*) FROM upload_queue) + (SELECT COUNT(*) FROM outgoing_actions)", DB.file_cache) >= INDEXER_WAIT_LENGTH;
        }

        /// <summary>
        /// A file being written by a download is left out; whether a file really changed is
        /// decided when it comes out of the queue.
        /// </summary>
        public void addToUploadQueue(string filePath)
        {
            if (String.IsNullOrEmpty(filePath) || DownQueueProcessor.isBeingWritten(filePath)) { return; }
            StandardQueries.executeNonQuery("INSERT OR IGNORE INTO upload_queue(path, initiator) VALUES(@p0, @p1)", DB.file_cache, filePath, _initiator.ToString());
            upQueueChanged.Set();
        }

        public void addOutgoingAction(ResourceType type, ActionType action, string path, string newPath, string resourceId)
        {
            if (action == ActionType.MAKE_DIR && DownQueueProcessor.isBeingWritten(path)) { return; }
            StandardQueries.executeNonQuery("INSERT INTO outgoing_actions(resourceType, actionType, path, newPath, resourceId, initiator) SELECT @p0, @p1, @p2, @p3, @p4, @p5"
                + " WHERE NOT EXISTS (SELECT 1 FROM outgoing_actions WHERE resourceType=@p0 AND actionType=@p1 AND path IS @p2 AND newPath IS @p3 AND resourceId IS @p4)",
                DB.file_cache, type.ToString(), action.ToString(), path ?? "", newPath ?? "", resourceId ?? "", _initiator.ToString());
            upQueueChanged.Set();
        }

        /// <summary>A newer download of the same resource replaces one still waiting.</summary>
        public void addToDownloadQueue(string resourceId, string parentResourceId, long fileSize, string resourceName, string checksum, double microtime)
        {
            StandardQueries.executeNonQuery("DELETE FROM download_queue WHERE resourceId IS @p0", DB.file_cache, resourceId);
            StandardQueries.executeNonQuery("INSERT INTO download_queue(resourceId, parentResourceId, size, name, checksum, microtime, initiator) VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                DB.file_cache, resourceId, parentResourceId, fileSize, resourceName, checksum ?? "", microtime, _initiator.ToString());
            downQueueChanged.Set();
        }

        public void addIncomingAction(string resourceId, string parentResourceId, string resourceName, ResourceType type, ActionType action, double microtime, long fileSize, string checksum, string sourcePath, string destinationPath)
        {
            StandardQueries.executeNonQuery("INSERT INTO incoming_actions(resourceId, parentResourceId, name, resourceType, actionType, microtime, size, checksum, sourcePath, destinationPath, initiator) VALUES(@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                DB.file_cache, resourceId, parentResourceId, resourceName, type.ToString(), action.ToString(), microtime, fileSize, checksum ?? "", sourcePath ?? "", destinationPath ?? "", _initiator.ToString());
            downQueueChanged.Set();
        }

        public void Dispose()
        {
        }

        #region taking items out

        internal class Item
        {
            public long id;
            public string path = "";
            public string newPath = "";
            public string resourceId = "";
            public string parentResourceId = "";
            public string name = "";
            public string resourceType = "";
            public string actionType = "";
            public long size;
            public string checksum = "";
            public double microtime;
            public string sourcePath = "";
            public string destinationPath = "";

            internal ResourceType type { get { return (ResourceType)Enum.Parse(typeof(ResourceType), resourceType); } }
            internal ActionType action { get { return (ActionType)Enum.Parse(typeof(ActionType), actionType); } }
        }

        /// <summary>The oldest items of a queue table, up to count.</summary>
        internal List<Item> peek(string table, int count)
        {
            List<Item> items = new List<Item>();
            foreach (Item item in CollectionQueries.GetQueryResult("SELECT * FROM " + table + " ORDER BY id LIMIT " + count, DB.file_cache, typeof(Item)))
                items.Add(item);
            return items;
        }

        internal void remove(string table, long id)
        {
            StandardQueries.executeNonQuery("DELETE FROM " + table + " WHERE id=@p0", DB.file_cache, id);
        }

        #endregion
    }
}
