/*
 * Collects a flat listing of the files directly inside five user folders and writes it as one line
 * to spf.dat in the application path. Each entry has the form path|size, and entries are separated
 * by "||". Each folder's list starts with a size-0 entry for a .backupgrid path in that folder.
 * Every failure is swallowed, whether for a file, a folder or the write.
 */
using System;
using System.Collections.Generic;
using RalraRex.Utilities;
using System.IO;
using RalraRex.Ghost;

namespace RalraRex.Ghost
{
    public class GhostGenerator
    {
        public GhostGenerator() { }
        // Writes a listing of the files in the user's common folders, with their sizes, to spf.dat
        public static void generateUserGhostFiles()
        {
            List<string> foldersToParse = new List<string>();

            string userConfigFileName = ".backupgrid";

            // Add useful Folders
            foldersToParse.Add(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            foldersToParse.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            foldersToParse.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            foldersToParse.Add(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            foldersToParse.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));

            string fileContents = "";

            foreach (string folder in foldersToParse)
            {
                // Added before the folder is read, so it appears even when the folder cannot be
                // listed.
                fileContents += Path.Combine(folder, userConfigFileName) + "|0||";
                try
                {
                    // Reads top-level files only; subfolders are not entered.
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        try
                        {
                            FileInfo fileInfo = new FileInfo(file);

                            fileContents += file + "|" + fileInfo.Length + "||";
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception) { }
            }

            // Removes the separator after the last entry, so "a|0||b|12||" becomes "a|0||b|12".
            fileContents = fileContents.TrimEnd('|');

            try
            {
                // FileMode.Create replaces any earlier spf.dat.
                using (FileStream fs = new FileStream(SystemInfo.getAppPath() + "\\spf.dat", FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter writer = new StreamWriter(fs))
                    {
                        writer.Write(fileContents);
                    }
                }
            }
            catch (Exception) { }
        }
    }
}
