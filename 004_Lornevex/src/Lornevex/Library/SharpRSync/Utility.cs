/*
 * Stream helpers: ForceStreamRead keeps reading until the requested count is filled or the stream
 * ends, and StreamCopy moves an exact byte count between streams, throwing if the input runs out
 * first.
 */
using System;
using System.IO;

namespace Lornevex.Library.SharpRSync
{
    public static class Utility
    {
        public static long DEFAULT_BUFFER_SIZE = 65536L;

        /// <summary>
        /// Reads from <paramref name="stream"/> to fill <paramref name="buf"/>.Length bytes.
        /// </summary>
        public static int ForceStreamRead(Stream stream, byte[] buf)
        {
            return ForceStreamRead(stream, buf, 0, buf.Length);
        }

        public static int ForceStreamRead(Stream stream, byte[] buf, int count)
        {
            return ForceStreamRead(stream, buf, 0, count);
        }

        /// <summary>
        /// Reads from <paramref name="stream"/> to fill <paramref name="count"/> bytes.
        /// </summary>
        public static int ForceStreamRead(Stream stream, byte[] buf, int index, int count)
        {
            // FileStream and MemoryStream get a single Read call, whose result is returned as is;
            // other streams are read in a loop.
            if (stream is FileStream || stream is MemoryStream)
                return stream.Read(buf, index, count);

            int read;
            int readSoFar = 0;
            do
            {
                // With count 10 and a stream yielding 4 then 6 bytes, reads land at index 0 then 4
                // and 10 is returned; yielding 4 then 0 returns 4.
                read = stream.Read(buf, index, count);
                index += read;
                readSoFar += read;
                count -= read;
            }
            while (read != 0 && count > 0);
            return readSoFar;
        }

        /// <summary>Copies a specific amount of data from one stream to another.</summary>
        public static void StreamCopy(Stream input, Stream output, long count)
        {
            byte[] buf = new byte[DEFAULT_BUFFER_SIZE];

            while (count > 0)
            {
                // Taking the minimum with buf.Length keeps the cast within int range even when
                // count is larger.
                int read = input.Read(buf, 0, (int)Math.Min(count, buf.Length));

                // A zero read before count is used up means the input ended early, so the copy
                // fails rather than looping forever.
                if (read <= 0)
                    throw new Exception(Strings.Utility.UnexpectedEndOfStreamError);

                output.Write(buf, 0, read);

                count -= read;
            }
        }
    }
}
