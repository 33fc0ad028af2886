namespace RalraRex.Models
{
    /// <summary>
    /// A folder's tick in a selection: Indeterminate when only some of what lies under it is
    /// ticked.
    /// </summary>
    public enum CheckState { Unchecked, Checked, Indeterminate }
}
