/*
 * Sends a stream to an upload URL as a single HTTP PUT and reports progress to a handler after
 * each 8 KB chunk. For resumable URLs with AttemptResume set, it first asks the server how many
 * bytes it already holds and continues from there, or stops when the server has everything. An
 * error body containing BadDigest becomes a ContentMD5Exception, and other failures are logged and
 * rethrown. Dispose sets a flag that the send loop checks after each chunk to abort the request,
 * and clears the handler and request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using EvveLio.Request;
using EvveLio.Utilities;
using EvveLio.Http;
using EvveLio.Async;
using EvveLio.Request.RequestObjects;
using Newtonsoft.Json;

namespace EvveLio.DataTransfer
{
    public class Uploader : IDisposable
    {
        private UploadProgresChangedHandler _progressHandler;
        private UploadRequest _uploadRequest;
        /// <summary>
        /// Owned by the caller; nothing in this class closes it.
        /// </summary>
        private Stream _inputStream;
        /// <summary>
        /// Set by Dispose and polled by the send loop after every chunk.
        /// </summary>
        private bool _disposing;

        /// <summary>
        /// Initialize uploader with request object to use for uploads.
        /// </summary>
        /// <param name="uploadRequest">The upload request object.</param>
        public Uploader(UploadRequest uploadRequest)
        {
            _uploadRequest = uploadRequest;
        }

        /// <summary>
        /// Start the upload process.
        /// </summary>
        public void upload(UploadProgresChangedHandler progressHandler, Stream inputStream)
        {
            try
            {
                _inputStream = inputStream;
                _progressHandler = progressHandler;

                long startIndex = 0;


                // A result of -1 means the server already holds the whole file, so one report of
                // full progress is sent and nothing is uploaded.
                if (_uploadRequest.IsResumableUrl && _uploadRequest.AttemptResume)
                {
                    startIndex = getResumableStartIndex();
                    if (startIndex == -1)
                    {
                        progressHandler(this, new UploadProgressEventArgs(_inputStream.Length, _inputStream.Length, _inputStream.Length, _uploadRequest.UserState));
                        return;
                    }
                }

                // if start from somewhere
                if (startIndex > 0)
                {
                    // Resuming needs a seekable stream; the bytes before startIndex are skipped.
                    _inputStream.Seek(startIndex, SeekOrigin.Begin);
                }

                // Progress starts at the current position, so a 1000-byte upload resumed at 400
                // first counts 400 of 1000.
                UploadProgressEventArgs progress = new UploadProgressEventArgs(0, _inputStream.Position, _inputStream.Length, _uploadRequest.UserState);
                HttpWebRequest webRequest = getUploadPutRequest(startIndex);

                using (Stream requestStream = webRequest.GetRequestStream())
                {
                    // Once the body has started, any later run of this same request asks the
                    // server for its offset before sending.
                    _uploadRequest.AttemptResume = true;

                    int read = 0;
                    int bufferSize = 8192; // 8kb chucks.
                    byte[] buffer = new byte[bufferSize];
                    while ((read = _inputStream.Read(buffer, 0, bufferSize)) != 0) // end of stream.
                    {
                        // Blocks here while the handle is unsignalled, which pauses between chunks
                        // without closing the request.
                        if (_uploadRequest?.PauseHandle != null)
                        {
                            _uploadRequest?.PauseHandle.WaitOne(); // Pause/Resume upload.
                        }

                        // Checked after a chunk is read and before it is written, so the chunk
                        // read after Dispose is discarded and the request is aborted.
                        if (_disposing)
                        {
                            webRequest.Abort();
                            return;
                        }

                        if (read == -1)
                        {
                            Sleeper.Sleep(200);
                        }
                        else
                        {
                            requestStream.Write(buffer, 0, read);

                            // The same progress object is updated and passed on every chunk, so a
                            // handler that keeps a reference to it sees later values.
                            progress.incrementTransferred = read;
                            progress.transferred += read;

                            onProgressChanged(progress);
                        }
                    }
                }

                // Got the data request send it for the record
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (Stream webResponseStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(webResponseStream))
                        {
                            // The final response is only logged; error statuses surface earlier as
                            // a WebException from GetResponse.
                            string result = response.StatusCode + ": " + reader.ReadToEnd();
                            MPCBClient.Utilities.LoggerM.logMessage(result, MPCBClient.Utilities.LoggerM.LogFile.UPLOAD_GS);
                        }
                    }
                }
            }
            catch (WebException e)
            {
                // Catch this error specially!
                MPCBClient.Utilities.LoggerM.logMessage(e.Status.ToString(), MPCBClient.Utilities.LoggerM.LogFile.UPLOAD_ERROR_GS);
                MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.UPLOAD_ERROR_GS);

                try
                {
                    // Reading the error body is best effort: if there is no response or it cannot
                    // be read, the filter swallows that failure and the original WebException is
                    // rethrown below.
                    using (Stream webResponseStream = e.Response.GetResponseStream())
                    {
                        using (StreamReader sr = new StreamReader(webResponseStream))
                        {
                            string msg = sr.ReadToEnd();
                            MPCBClient.Utilities.LoggerM.logMessage(msg, MPCBClient.Utilities.LoggerM.LogFile.UPLOAD_ERROR_GS);

                            // Lowercasing lets the BadDigest tag match in any case; the
                            // ContentMD5Exception passes the filter and replaces the WebException.
                            if (msg.ToLower().Contains("<code>baddigest</code>"))
                                throw new ContentMD5Exception(msg);
                        }
                    }
                }
                catch (Exception inner) when (!(inner is ContentMD5Exception)) { }

                throw;
            }
            catch (Exception e)
            {
                // Catch this error specially!
                MPCBClient.Utilities.LoggerM.logException(e, MPCBClient.Utilities.LoggerM.LogFile.UPLOAD_ERROR_GS);
                throw;
            }
        }

        /// <summary>
        /// Read information from resumable object about start index.
        /// </summary>
        private long getResumableStartIndex()
        {
            try
            {

                HttpWebRequest webRequest = RequestFactory.getPutRequest(_uploadRequest.Url, 0);
                webRequest.ContentType = null;
                webRequest.Headers["Content-Range"] = string.Format("bytes */{0}", _inputStream.Length);
                webRequest.SendChunked = false;
                // The body length is zero and no Expect header is sent, so the query consists of
                // headers only.
                webRequest.ContentLength = 0;
                webRequest.KeepAlive = false;
                webRequest.Expect = null;
                webRequest.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate, compress";

                // pass through the stream. we dont need it, but we need to commit the request.
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse()) { if ((int)response.StatusCode == 308) throw new WebException("", null, WebExceptionStatus.ProtocolError, response); }
                // THis indicates that the file already got there and was processed

                return -1;
            }
            catch (WebException e)
            {
                // A 308 reaches this handler either thrown by GetResponse or rethrown from the
                // success path above; any status that GetResponse returns without error, other
                // than 308, means the upload is complete and gives -1.
                HttpWebResponse errResp = (System.Net.HttpWebResponse)e.Response;
                if (errResp != null && errResp.StatusCode == (HttpStatusCode)308)
                {
                    try
                    {
                        string range = errResp.Headers["Range"];
                        range = range.Replace("bytes=", "");

                        // A Range header of bytes=0-499 becomes 499 and the method returns 500,
                        // the next byte to send; a range that does not start at 0 gives 0, so the
                        // upload restarts.
                        if (!range.StartsWith("0-"))
                        {
                            return 0;
                        }
                        range = range.Remove(0, 2);

                        long lastByte = 0;
                        // A failed parse leaves 0, and 0 or less is returned as it is, which
                        // restarts from the beginning; a missing Range header throws and is caught
                        // below, which also gives 0.
                        long.TryParse(range, out lastByte);
                        return lastByte <= 0 ? lastByte : lastByte + 1;
                    }
                    catch (Exception)
                    {
                        return 0;
                    }
                }

                // Other statuses and network errors go on to the WebException handler in upload.
                throw;
            }
        }

        /// <summary>
        /// Initialize a PUT request object to use in upload process by building
        /// properties and using the <c>RequestFactory</c>.
        /// </summary>
        /// <param name="startIndex">The upload start index.</param>
        private HttpWebRequest getUploadPutRequest(long startIndex)
        {

            long contentLength = _inputStream.Length;

            // The body length is the number of remaining bytes: a 1000-byte stream resumed at 400
            // sends 600.
            if (startIndex > 0)
                contentLength -= startIndex;

            HttpWebRequest webRequest = RequestFactory.getPutRequest(
                _uploadRequest.Url, contentLength);

            // A 32-character checksum is taken as hex MD5 and sent base64-encoded as Content-MD5,
            // so the server can check the body against it.
            if (_uploadRequest.Checksum.Length == 32)
            {
                // Switching upload to use Amazon's check
                webRequest.Headers[HttpRequestHeader.ContentMd5] = Convert.ToBase64String(Hex.toBytes(_uploadRequest.Checksum));
            }

            // Required for usage with official/public PUT protocol: If we make the PUT request with a
            // 'Content-Type:' -header set, the Google Cloud Storage API will complain about an
            // invalid signature.
            webRequest.ContentType = null;

            // Add range/content-range accordingly.
            if (startIndex > 0)
            {
                // Continuing the example, a start of 400 in a 1000-byte stream gives bytes
                // 400-999/1000.
                webRequest.Headers[HttpRequestHeader.ContentRange] = string.Format("bytes {0}-{1}/{2}", startIndex, _inputStream.Length - 1, _inputStream.Length);
            }

            return webRequest;
        }

        /// <summary>
        /// Raise progress updated event.
        /// </summary>
        protected virtual void onProgressChanged(UploadProgressEventArgs progress)
        {
            // Dispose may clear the handler during an upload, hence the null check.
            if (_progressHandler != null)
                _progressHandler(this, progress);
        }

        /// <summary>
        /// Signal for uploader that it should terminate ASAP.
        /// </summary>
        public void Dispose()
        {
            // Neither closes the input stream nor aborts at once; the send loop sees the flag
            // after its next read.
            _disposing = true;
            _progressHandler = null;
            // The send loop reads PauseHandle through ?., so a cleared request does not throw
            // there.
            _uploadRequest = null;
        }
    }
}
