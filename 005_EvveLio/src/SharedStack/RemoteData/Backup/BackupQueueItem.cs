namespace SharedStack.RemoteData.Backup
{
    /// <summary>
    /// A file waiting to be backed up.
    /// </summary>
    public class BackupQueueItem
    {
        public string filePath;
        public long size;
    }
}
