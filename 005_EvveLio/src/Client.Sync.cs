using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvveLio.DataTransfer;
using EvveLio.Request.RequestObjects;
using VSS;

namespace EvveLio
{
    /// <summary>
    /// The folder and file calls that keep a dataset's tree on the server: each sends one request
    /// for the whole list and returns the per-item results in the same order.
    /// </summary>
    public partial class Client
    {
        /// <summary>
        /// Makes each path (relative to the dataset's root; its missing parts too) with the
        /// subfolders under it; one result per folder on the way, its path with backslashes.
        /// </summary>
        public List<FolderCreateResponseItem> createFolders(List<FolderCreateRequestItem> folders, string backupId)
        {
            return execute(new FolderCreateRequest(dataset, folders, backupId)).paths ?? new List<FolderCreateResponseItem>();
        }

        public List<FolderRenameResponseItem> renameFolders(List<FolderRenameRequestItem> folders)
        {
            return execute(new FolderRenameRequest(folders, dataset)).folders ?? new List<FolderRenameResponseItem>();
        }

        public List<FolderRemoveResponseItem> removeFolders(List<FolderRemoveRequestItem> folders, bool registerSync)
        {
            return execute(new FolderRemoveRequest(dataset, registerSync, folders)).folders ?? new List<FolderRemoveResponseItem>();
        }

        /// <summary>
        /// Registers new files whose data the server holds or is about to receive.
        /// </summary>
        public List<FileStoreResponseItem> storeFiles(List<FileStoreItem> files)
        {
            return execute(new FileStoreRequest(files, dataset)).files ?? new List<FileStoreResponseItem>();
        }

        public List<FileStoreVersionResponseItem> storeVersions(List<FileStoreVersionRequestItem> files)
        {
            return execute(new FileStoreVersionRequest(files, dataset)).files ?? new List<FileStoreVersionResponseItem>();
        }

        public List<FileRemoveResponseItem> removeFiles(List<FileRemoveRequestItem> files, bool registerSync)
        {
            return execute(new FileRemoveRequest(dataset, registerSync, files)).files ?? new List<FileRemoveResponseItem>();
        }

        public List<FileRenameResponseItem> renameFiles(List<FileRenameRequestItem> files)
        {
            return execute(new FileRenameRequest(files, dataset)).files ?? new List<FileRenameResponseItem>();
        }

        /// <summary>
        /// Which data (by MD5) the server already holds; for the rest, where to put it.
        /// </summary>
        public List<FileDataCheckResponseItem> checkData(List<string> checksums)
        {
            return execute(new FileDatacheckRequest(checksums)).check_results ?? new List<FileDataCheckResponseItem>();
        }

        public List<UploadCompleteGoogleResponseItem> completeUploads(List<UploadCompleteGoogleRequestItem> uploads)
        {
            return execute(new UploadCompleteGoogleRequest(uploads)).upload_results ?? new List<UploadCompleteGoogleResponseItem>();
        }

        /// <summary>
        /// Sends the file's data unless the server already holds data with its MD5. Throws when
        /// the upload fails.
        /// </summary>
        public void uploadData(string path, string checksum)
        {
            FileDataCheckResponseItem check = checkData(new List<string> { checksum }).FirstOrDefault();
            if (check == null || check.found) { return; }

            UploadRequest request = UploadRequest.fromDataCheckItem(check);
            request.Checksum = checksum;
            long size;
            using (Stream stream = new StandardFile().getFileStream(path))
            using (Uploader uploader = new Uploader(request))
            {
                size = stream.Length;
                uploader.upload(null, stream);
            }
            UploadCompleteGoogleResponseItem done = completeUploads(new List<UploadCompleteGoogleRequestItem> { new UploadCompleteGoogleRequestItem(checksum, request.Bucket, size, checksum, false, request.UploadKey) }).FirstOrDefault();
            if (done == null || done.operation_result != OperationResult.success)
                throw new IOException("upload of " + path + " was not completed" + (done != null && done.error != null ? ": " + done.error.message : ""));
        }

        /// <summary>
        /// Downloads the file's current data to destinationPath (through a temporary file beside
        /// it); an existing file is replaced only by data with the expected MD5. False when the
        /// server has no link for it or the download fails.
        /// </summary>
        public bool downloadResource(string resourceId, string destinationPath, string checksum)
        {
            FileDownloadResponse response = execute(new FileDownloadRequest { resource_ids = new List<string> { resourceId } });
            FileDownloadResponseItem link = response.download_links == null ? null : response.download_links.FirstOrDefault();
            if (link == null || String.IsNullOrEmpty(link.link)) { return false; }
            return new Downloader().downloadFile(link.link, destinationPath, checksum);
        }
    }
}
