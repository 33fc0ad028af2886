namespace RalraRex.DatabaseV2.ResultObjects
{
    /// <summary>
    /// A folder row of the journal: path is the joined path || fileName.
    /// </summary>
    public class iFolder
    {
        public string path = "";
        public string resourceId { get; set; }
    }
}
