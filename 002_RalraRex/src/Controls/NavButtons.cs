namespace RalraRex
{
    /// <summary>
    /// The navigation bar buttons. It lives in namespace RalraRex, not RalraRex.Controls, because
    /// MainForm.cs reads it without importing any Controls namespace.
    /// </summary>
    public enum NavButtons
    {
        BACKUP,
        DRAGDROP,
        MY_FILES,
        RESTORE,
        SYNC_FOLDER,
        SETTINGS,
        HELP
    }
}
