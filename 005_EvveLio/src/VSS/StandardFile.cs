using System.IO;

namespace VSS
{
    /// <summary>
    /// Reads the file itself, sharing it with programs that write or delete it meanwhile.
    /// </summary>
    public class StandardFile : IFileAccessor
    {
        public Stream getFileStream(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }
    }
}
