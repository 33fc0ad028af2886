using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Newtonsoft.Json;
using RalraRex.Utilities;

namespace RalraRex.Queues
{
    /// <summary>
    /// A first-in first-out queue kept on disk in gzipped chunks, so a restore of many files
    /// does not hold them all in memory. One thread adds while another pops; items become
    /// available a chunk at a time, the last chunk once finishWrite is called.
    /// </summary>
    public class GenericQueueZipper<T> where T : class
    {
        private readonly object sync = new object();
        private readonly string folder;
        private readonly int chunkSize;
        private List<T> writing = new List<T>();
        private Queue<T> reading = new Queue<T>();
        private int chunksWritten;
        private int chunksRead;

        /// <param name="name">the queue's folder under the resource dir</param>
        /// <param name="clear">drop chunks an earlier run left</param>
        /// <param name="chunkSize">items per chunk file</param>
        public GenericQueueZipper(string name, bool clear, int chunkSize)
        {
            folder = Path.Combine(SystemInfo.getResourceDir(), "queues", name);
            this.chunkSize = chunkSize;
            if (clear && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
        }

        public void AddQueueItem(T item)
        {
            lock (sync)
            {
                writing.Add(item);
                if (writing.Count >= chunkSize)
                {
                    writeChunk();
                }
            }
        }

        public void finishWrite()
        {
            lock (sync)
            {
                writeChunk();
            }
        }

        /// <summary>
        /// The next item, or null when none is available yet.
        /// </summary>
        public T Pop()
        {
            lock (sync)
            {
                if (reading.Count == 0 && chunksRead < chunksWritten)
                {
                    string file = chunkFile(chunksRead++);
                    using (StreamReader reader = new StreamReader(new GZipStream(File.OpenRead(file), CompressionMode.Decompress)))
                    {
                        reading = new Queue<T>(JsonConvert.DeserializeObject<List<T>>(reader.ReadToEnd()));
                    }
                    File.Delete(file);
                }
                return reading.Count > 0 ? reading.Dequeue() : null;
            }
        }

        private void writeChunk()
        {
            if (writing.Count == 0)
            {
                return;
            }
            using (StreamWriter writer = new StreamWriter(new GZipStream(File.Create(chunkFile(chunksWritten)), CompressionMode.Compress)))
            {
                writer.Write(JsonConvert.SerializeObject(writing));
            }
            chunksWritten++;
            writing = new List<T>();
        }

        private string chunkFile(int chunk)
        {
            return Path.Combine(folder, chunk + ".gz");
        }
    }
}
