namespace RalraRex.Sync
{
    /// <summary>
    /// Who queued an item; kept with each queued row.
    /// </summary>
    public enum Initiator { Client_Service, INDEXER, INSYNC, EVENTOR }
}
