namespace RalraRex.Sync
{
    public enum ActionType { MAKE_DIR, DELETE, RENAME }
}
