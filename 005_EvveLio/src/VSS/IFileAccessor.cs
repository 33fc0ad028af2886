using System.IO;

namespace VSS
{
    /// <summary>
    /// Opens files for reading; an accessor may read a shadow copy of a file another program
    /// holds locked.
    /// </summary>
    public interface IFileAccessor
    {
        Stream getFileStream(string path);
    }
}
