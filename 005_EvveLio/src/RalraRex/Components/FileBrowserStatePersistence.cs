using System;
using System.Collections.Generic;
using System.Linq;
using RalraRex.Models;

namespace RalraRex.Components
{
    /// <summary>
    /// A selection of files and folders: folders and files ticked or unticked explicitly, each
    /// entry applying to everything under it down to a deeper entry. Paths are compared without
    /// regard to case, and "\" and "/" both separate their parts. The backup selection is one
    /// (StatePersistence), the restore panel keeps another.
    /// </summary>
    public class FileBrowserStatePersistence : IDisposable
    {
        public HashSet<string> includeFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public HashSet<string> excludeFolders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public HashSet<string> includeFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public HashSet<string> excludeFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public bool getFileCheckState(string path)
        {
            path = normalise(path);
            if (includeFiles.Contains(path))
                return true;
            if (excludeFiles.Contains(path))
                return false;
            return folderState(parent(path));
        }

        public void setFileCheckState(string path, bool state)
        {
            path = normalise(path);
            includeFiles.Remove(path);
            excludeFiles.Remove(path);
            if (folderState(parent(path)) != state)
                (state ? includeFiles : excludeFiles).Add(path);
        }

        public CheckState getDirCheckState(string path)
        {
            path = normalise(path);
            bool state = folderState(path);
            IEnumerable<string> opposite = state ? excludeFolders.Concat(excludeFiles) : includeFolders.Concat(includeFiles);
            if (opposite.Any(p => isUnder(p, path)))
                return CheckState.Indeterminate;
            return state ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Ticks or unticks the folder and everything under it.
        /// </summary>
        public void setDirCheckState(string path, bool state)
        {
            path = normalise(path);
            foreach (HashSet<string> set in new[] { includeFolders, excludeFolders, includeFiles, excludeFiles })
                set.RemoveWhere(p => String.Equals(p, path, StringComparison.OrdinalIgnoreCase) || isUnder(p, path));
            if (folderState(parent(path)) != state)
                (state ? includeFolders : excludeFolders).Add(path);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Whether a folder is ticked: the deepest entry at or above it decides; unticked when
        /// there is none.
        /// </summary>
        internal bool folderState(string path)
        {
            for (string p = path; p != null; p = parent(p))
            {
                if (includeFolders.Contains(p))
                    return true;
                if (excludeFolders.Contains(p))
                    return false;
            }
            return false;
        }

        internal static string normalise(string path)
        {
            string trimmed = (path ?? "").TrimEnd('\\', '/');
            return trimmed.Length == 0 && !String.IsNullOrEmpty(path) ? path.Substring(0, 1) : trimmed;
        }

        /// <summary>
        /// The folder holding path ("/" for a top folder under Mono's root); null for a root or a
        /// bare name.
        /// </summary>
        internal static string parent(string path)
        {
            if (path == null || path.Length <= 1)
                return null;
            int i = path.LastIndexOfAny(new[] { '\\', '/' });
            if (i < 0)
                return null;
            return i == 0 ? path.Substring(0, 1) : path.Substring(0, i);
        }

        internal static bool isUnder(string path, string folder)
        {
            if (path.Length <= folder.Length || !path.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                return false;
            char c = folder[folder.Length - 1];
            return c == '\\' || c == '/' || path[folder.Length] == '\\' || path[folder.Length] == '/';
        }
    }
}
