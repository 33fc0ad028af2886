using System;

namespace EvveLio.Request.RequestObjects
{
    /// <summary>
    /// The resources a client works on. Only backup and sync go on the wire (by name); the other
    /// three pick a client that sends no dataset.
    /// </summary>
    public enum DataSet { none, backup, sync, ACCOUNT, Production }

    /// <summary>
    /// Per-item results as the server names them.
    /// </summary>
    public enum OperationResult { success, failed, exists, not_found }

    public enum DeviceType { pc }

    public enum BackupType { manual, scheduled }

    public enum BackupStatus { started, running, paused, stopped, completed, failed }

    public enum DeviceStatus { online, offline }

    /// <summary>
    /// The state names the server sends, as bits so that a caller can ask for several at once:
    /// Processing is a file still arriving, Completed one whose data is stored.
    /// </summary>
    [Flags]
    public enum ResourceStatus
    {
        unknown = 0,
        initiated = 1,
        uploading = 2,
        active = 4,
        deleted = 8,
        Processing = initiated | uploading,
        Completed = active
    }

    public enum ResourceType { file, folder }

    /// <summary>
    /// Every event name the server's change log sends; unknown is for entries built from a
    /// listing (FileDetail, FolderDetail), which have no event.
    /// </summary>
    public enum SyncEvent { unknown, create, update, rename, delete }
}
