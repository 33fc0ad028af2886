/*
 * Provides static helpers for transfers: reading a file into bytes, lowercase hex MD5 checksums,
 * splitting byte arrays, listing local drives, and a cache area under a working directory.
 * setWorkingDir has to run first, because getRandomFileName and the hourly cleaner build their
 * paths from the stored directory. getRandomFileName puts temporary files in time-named subfolders
 * of cache, and emptyCache later deletes those subfolders once they are more than seven days old.
 * LogUploader sends one log file to an S3 bucket.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Security.Cryptography;

using VSS;
using EvveLio.Utilities;



namespace EvveLio.DataTransfer
{
    public static class FileManager
    {
        
        /// <summary>
        /// Set only by setWorkingDir and null until then.
        /// </summary>
        static string _workingDir;
        /// <summary>
        /// Lets a timer tick that arrives while an earlier clean is still running return at once
        /// instead of walking the same folders twice.
        /// </summary>
        static bool cleaningCache = false;
        /// <summary>
        /// Held in a static field so the timer stays referenced and keeps firing.
        /// </summary>
        static Timer cacheCleanTimer;

        /// <summary>
        /// Gets a byte array from a file.
        /// </summary>
        /// <param name="fileName">File to read</param>
        /// <returns></returns>
        public static byte[] getByteArrayFromFile(string fileName, IFileAccessor fileAccessor)
        {
            // A missing file and any read failure both give an empty array, so callers cannot tell
            // them apart from an empty file.
            if (!System.IO.File.Exists(fileName))
                return new byte[0];
            try
            {
                using (Stream stream = fileAccessor.getFileStream(fileName))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Reads the whole stream in one call sized by its length, so the full content
                    // is held in memory.
                    byte[] bytes = reader.ReadBytes((int)stream.Length);

                    reader.Close();
                    stream.Close();

                    return bytes; // Super fast! No more buffering...
                }
            }
            catch (Exception)
            {
            }
            return new byte[0];
        }

        public static string writeBytesToRandomFile(byte[] buffer)
        {
            // The path is unused at the time it is chosen; if the write fails, an empty string is
            // returned instead of the path.
            string filePath = getRandomFileName();

            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate))
                {
                    fs.Write(buffer, 0, buffer.Length);
                    fs.Close();
                }
            }
            catch (Exception)
            {
                return "";
            }

            return filePath;
        }

        /// <summary>
        /// Gets the working directory to store data in.
        /// </summary>
        /// <returns></returns>
        public static string getWorkingDir()
        {
            return _workingDir;
        }

        /// <summary>
        /// Sets the working directory to store data in.
        /// </summary>
        public static void setWorkingDir(string workingDir)
        {
            _workingDir = workingDir;

            // New: file cache path!
            string cachePath = Path.Combine(workingDir, "cache");
            // Creates the cache subfolder up front so that files later placed under it find it
            // present.
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }
        }

        /// <summary>
        /// Probe the file location and filename to find a suitably named file.
        /// </summary>
        /// <returns></returns>
        public static string getRandomFileName()
        {
            var root = getWorkingDir();
            var cacheFolder = @"\cache\";

            DateTime now = DateTime.UtcNow;
            // The folder name is the UTC time formatted as ddMMyyhh; hh is the 12-hour hour, so
            // hour 14 formats as 02 and that folder is shared with hour 02 of the same day.
            string dir = root + cacheFolder + now.ToString("ddMMyyhh");

            if (!Directory.Exists(dir))
            {
                // A failed create is ignored and a path inside the folder is still returned.
                try
                {
                    Directory.CreateDirectory(dir);
                }
                catch (Exception)
                {
                }
            }

            string fileLoc;
            string fileName;

            // Random names are drawn until one does not exist on disk.
            do
            {
                fileName = System.IO.Path.GetRandomFileName();
                fileLoc = dir + @"\" + fileName;
            }
            while (File.Exists(fileLoc));

            return fileLoc;
        }

        /// <summary>
        /// Gets the MD5 checksum of a file.
        /// </summary>
        /// <param name="fileName">The filename you want to MD5.</param>
        /// <returns>A lowercase hex string containing the MD5 of the file.</returns>
        public static string getMD5FromFile(string fileName, IFileAccessor FileAccessor)
        {
            string result = "";

            // Returns an empty string when the file is missing or cannot be read, and otherwise 32
            // lowercase hex characters.
            if (File.Exists(fileName))
            {
                try
                {
                    using (Stream fileStream = FileAccessor.getFileStream(fileName))
                    {
                        var hasher = new MD5CryptoServiceProvider();
                        byte[] data = hasher.ComputeHash(fileStream);
                        fileStream.Close();
                        // Turn the hash into a string
                        result = BitConverter.ToString(data).Replace("-", "");
                    }
                }
                catch (Exception)
                {
                    return result;
                }
            }

            // Finally, return the lowercase version
            return result.ToLower();
        }

        public static string getMD5FromByteArray(byte[] byteArray)
        {
            // An empty array yields an empty string rather than the MD5 of zero bytes, the same as
            // getMD5FromFile gives for a missing file.
            if (byteArray.Length == 0)
            {
                return "";
            }

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] hashBytes;
            hashBytes = md5.ComputeHash(byteArray);

            String hash = BitConverter.ToString(hashBytes).Replace("-", "");
            return hash.ToLower();
        }

        public static List<DriveInfo> getLocalDrives()
        {
            List<DriveInfo> localDrives = new List<DriveInfo>();
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            foreach (DriveInfo d in allDrives)
            {
                // Only fixed and removable drives are kept; network, CD-ROM, RAM, unknown and
                // no-root drives are left out.
                if ((d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable))
                {
                    localDrives.Add(d);
                }
            }
            return localDrives;
        }

        public static List<byte[]> splitByteArray(byte[] source, int partLength, int minPartSize)
        {
            List<byte[]> output = new List<byte[]>();

            using (MemoryStream ms = new MemoryStream(source))
            {
                long length = ms.Length;

                while (length > 0)
                {
                    byte[] temp = new byte[partLength];

                    // Full parts of partLength bytes are cut until fewer than 2 * minPartSize
                    // bytes remain, and the rest goes into one final part; e.g. 25 bytes with
                    // partLength 10 and minPartSize 4 gives parts of 10, 10 and 5.
                    if (length < (minPartSize * 2))
                    {
                        temp = new byte[length];
                    }

                    ms.Read(temp, 0, temp.Length);
                    output.Add(temp);

                    length -= temp.Length;
                }
            }

            return output;
        }

        public static void startCacheCleanTimer()
        {
            try
            {
                // The first clean runs 30 seconds after this call, and then once every hour.
                cacheCleanTimer = new Timer(emptyCache, null,
                    30 * 1000, 60 * 60 * 1000);
            }
            catch (Exception)
            {
            }
        }

        private static void emptyCache(object arg)
        {
            if (FileManager.cleaningCache == true)
                return;
            FileManager.cleaningCache = true;

            try
            {
                // Only subfolders of cache are examined, so files placed directly in cache are
                // never removed here.
                var dirs = Directory.GetDirectories(getWorkingDir() + @"\cache\");
                foreach (string d in dirs)
                {
                    // An error on one folder is swallowed so the remaining folders are still
                    // checked.
                    try
                    {
                        // Check if dir is over 7 days old
                        if ((DateTime.UtcNow - Directory.GetCreationTimeUtc(d)).TotalDays > 7)
                        {
                            // Age is taken from the folder's creation time, so a folder created
                            // over 7 days ago is removed together with any files added to it
                            // recently.
                            CMDLine.rmdir(d, 600000);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            // Cleared after the try blocks, so the next tick can run even after a failure.
            FileManager.cleaningCache = false;
        }
    }

    public static class LogUploader
    {
        /// <summary>
        /// Uploads a single log file to S3.
        /// </summary>
        /// <param name="logFile"></param>
        /// <param name="logBucket"></param>
        /// <param name="userId"></param>
        /// <param name="deviceId"></param>
        /// <param name="awsKeyId"></param>
        /// <param name="awsSecretKey"></param>
        public static bool uploadLogsToS3(string logFile, string logBucket, string userId, string deviceId, string awsKeyId, string awsSecretKey)
        {
            try
            {
                // Uses the given key id and secret for this one upload; the object key is
                // userId.deviceId.zip, so a later upload for the same pair replaces the earlier
                // object.
                using (Amazon.S3.AmazonS3Client client = new Amazon.S3.AmazonS3Client(awsKeyId, awsSecretKey))
                {
                    using (Amazon.S3.Transfer.TransferUtility transferUtility = new Amazon.S3.Transfer.TransferUtility(client))
                    {
                        var transferRequest = new Amazon.S3.Transfer.TransferUtilityUploadRequest
                        {
                            FilePath = logFile,
                            BucketName = logBucket,
                            Key = userId+"."+deviceId+".zip",
                        };
                        transferUtility.Upload(transferRequest);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure is reported only as false; the exception is not logged.
                return false;
            }

            return true;
        }
    }
}
