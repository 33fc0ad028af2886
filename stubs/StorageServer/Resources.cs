// Stand-in for the storage API's folder, file, upload, download, sync and backup endpoints of
// svc.storage.example (the RequestObjects' JSON shapes). Folders and files hang off a root per
// device (backup) and per account (sync); file data is found by MD5, so a version turns active once
// data with its checksum has arrived through a handed-out upload URL (see Transfer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StorageServer
{
    public partial class Server
    {
        #region helpers

        private static object folderDetail(Resource r)
        {
            return new { resource_id = r.id, parent_id = r.parent_id, state = r.state, folder_name = r.name, modified = r.modified, error = (object)null };
        }

        private static object fileDetail(Resource r)
        {
            FileVersion v = r.current() ?? new FileVersion { checksum = "", sighash = "" };
            return new { resource_id = r.id, parent_id = r.parent_id, state = r.state, filename = r.name, modified = r.modified, checksum = v.checksum, sighash = v.sighash, size = v.size, error = (object)null };
        }

        private IEnumerable<Resource> liveFiles(long accountId)
        {
            return _store.state.resources.Values.Where(r => r.account_id == accountId && !r.folder && r.state != "deleted");
        }

        /// <summary>The account's folder or file with this id; deleted ones only when asked for.</summary>
        private Resource need(Call c, string id, bool folder, bool allowDeleted = false)
        {
            Resource r;
            if (id == null || !_store.state.resources.TryGetValue(id, out r) || r.account_id != c.account.id || r.folder != folder || (!allowDeleted && r.state == "deleted"))
                throw new ApiError(404, (folder ? "folder " : "file ") + id + " not found", "not_found");
            return r;
        }

        private static void checkName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '\\', '/' }) >= 0)
                throw new ApiError(400, "bad name: " + name);
        }

        /// <summary>One item of a batch: its operation_result and error, a failure kept to that item.</summary>
        private static Tuple<string, object> attempt(Func<string> item)
        {
            try
            {
                return Tuple.Create(item(), (object)null);
            }
            catch (ApiError e)
            {
                return Tuple.Create(e.result, err(e.code, e.Message));
            }
        }

        private static bool syncFlag(Call c)
        {
            return flag(c.p, "register_sync") && str(c.p, "dataset") == "sync";
        }

        private string sourceId(Call c)
        {
            return c.device != null ? c.device.id : null;
        }

        private double nowMicro()
        {
            return Math.Max(_store.state.last_microtime, Store.unixTime(DateTime.UtcNow));
        }

        /// <summary>servertime in replies: whole Unix seconds, rounded up so it is not before the event's microtime.</summary>
        private static long servertime(double microtime)
        {
            return (long)Math.Ceiling(microtime);
        }

        #endregion

        #region folders

        private object folderResources(Call c)
        {
            Resource f = need(c, str(c.p, "folder_id"), true);
            List<Resource> kids = _store.children(f.id).OrderBy(r => r.name, StringComparer.OrdinalIgnoreCase).ToList();
            return new
            {
                folders = flag(c.p, "exclude_folders") ? new List<object>() : kids.Where(r => r.folder).Select(folderDetail).ToList(),
                files = flag(c.p, "exclude_files") ? new List<object>() : kids.Where(r => !r.folder).Select(fileDetail).ToList()
            };
        }

        private object details(Call c, bool folder)
        {
            List<object> found = list(c.p, "resource_ids").Select(t => (string)t).Select(id =>
            {
                try
                {
                    Resource r = need(c, id, folder, true);
                    return folder ? folderDetail(r) : fileDetail(r);
                }
                catch (ApiError e)
                {
                    return new { resource_id = id, error = err(e.code, e.Message) };
                }
            }).ToList();
            return folder ? (object)new { folder_data = found } : new { file_data = found };
        }

        /// <summary>
        /// paths[{path, folders[{folder_name, folders[...]}]}]: path is known, relative to the dataset's
        /// root (the device's backup root or the account's sync root) and split at \ and /; missing
        /// parts are made too. One reply item per folder on the way, its path joined with "/".
        /// </summary>
        private object folderCreate(Call c)
        {
            string dataset = str(c.p, "dataset");
            Resource root;
            if (dataset == "backup")
                root = _store.state.resources[requireDevice(c).backup_root];
            else if (dataset == "sync")
                root = _store.state.resources[c.account.sync_root];
            else
                throw new ApiError(400, "dataset must be backup or sync, not " + dataset);
            List<object> items = new List<object>();
            foreach (JToken item in list(c.p, "paths"))
            {
                List<string> walked = new List<string>();
                Resource cur = root;
                foreach (string seg in (str(item, "path") ?? "").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
                    cur = ensureFolder(c, cur, seg, walked, items);
                createSubFolders(c, cur, item, walked, items);
            }
            return new { paths = items };
        }

        private void createSubFolders(Call c, Resource parent, JToken node, List<string> walked, List<object> items)
        {
            foreach (JToken sub in list(node, "folders"))
            {
                List<string> here = new List<string>(walked);
                Resource f = ensureFolder(c, parent, str(sub, "folder_name"), here, items);
                if (f != null)
                    createSubFolders(c, f, sub, here, items);
            }
        }

        private Resource ensureFolder(Call c, Resource parent, string name, List<string> walked, List<object> items)
        {
            walked.Add(name ?? "");
            Resource f = null;
            bool registered = false;
            Tuple<string, object> r = attempt(() =>
            {
                checkName(name);
                f = _store.children(parent.id).FirstOrDefault(x => x.folder && string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase));
                if (f != null)
                    return "exists";
                f = _store.newResource(c.account.id, parent.id, true, name, parent.dataset, sourceId(c));
                f.backup_id = str(c.p, "backup_id");
                if (registered = syncFlag(c))
                    _store.recordChange(f, "create", sourceId(c));
                return "success";
            });
            items.Add(new
            {
                path = string.Join("/", walked), operation_result = r.Item1, resource_id = f != null ? f.id : null, parent_resource = parent.id,
                error = r.Item2, folder_name = name, sync_event_registered = registered
            });
            return f;
        }

        #endregion

        #region rename and remove, folders and files alike

        private object rename(Call c, bool folder)
        {
            bool any = false;
            List<object> items = new List<object>();
            foreach (JToken it in list(c.p, folder ? "folders" : "files"))
            {
                string id = str(it, "resource_id");
                string name = str(it, folder ? "folder_name" : "file_name");
                double mt = nowMicro();
                Tuple<string, object> r = attempt(() =>
                {
                    Resource x = need(c, id, folder);
                    if (x.parent_id == null)
                        throw new ApiError(403, "a root cannot be renamed");
                    checkName(name);
                    if (_store.children(x.parent_id).Any(y => y != x && y.folder == folder && string.Equals(y.name, name, StringComparison.OrdinalIgnoreCase)))
                        throw new ApiError(409, "a sibling already has this name", "exists");
                    x.name = name;
                    x.modified = DateTime.UtcNow;
                    if (syncFlag(c) && x.dataset == "sync")
                    {
                        mt = _store.recordChange(x, "rename", sourceId(c));
                        any = true;
                    }
                    return "success";
                });
                items.Add(new { resource_id = id, operation_result = r.Item1, error = r.Item2, servertime = servertime(mt) });
            }
            return folder ? (object)new { folders = items, sync_event_registered = any } : new { files = items, sync_event_registered = any };
        }

        private void markDeleted(Resource r)
        {
            foreach (Resource kid in _store.children(r.id).ToList())
                markDeleted(kid);
            r.state = "deleted";
            r.modified = DateTime.UtcNow;
        }

        /// <summary>A removed folder takes everything under it along; the sync event is the folder's alone.</summary>
        private object remove(Call c, bool folder)
        {
            bool any = false;
            List<object> items = new List<object>();
            foreach (JToken it in list(c.p, folder ? "folders" : "files"))
            {
                string id = str(it, "resource_id");
                double mt = nowMicro();
                Tuple<string, object> r = attempt(() =>
                {
                    Resource x = need(c, id, folder);
                    if (x.parent_id == null)
                        throw new ApiError(403, "a root cannot be removed");
                    markDeleted(x);
                    if (syncFlag(c) && x.dataset == "sync")
                    {
                        mt = _store.recordChange(x, "delete", sourceId(c));
                        any = true;
                    }
                    return "success";
                });
                items.Add(new { resource_id = id, operation_result = r.Item1, error = r.Item2, servertime = servertime(mt) });
            }
            return folder ? (object)new { folders = items, sync_event_registered = any } : new { files = items, sync_event_registered = any };
        }

        #endregion

        #region files

        /// <summary>
        /// Adds a version: active at once when data with its MD5 is stored already, otherwise when that
        /// data arrives (Store.blobArrived). The checksum is kept as the client sent it.
        /// </summary>
        private string addVersion(Call c, Resource r, JToken it, bool reg)
        {
            string checksum = str(it, "checksum") ?? "";
            long size = num(it, "size");
            string key = checksum.ToLowerInvariant();
            long have;
            if (key.Length != 32 || !key.All(Uri.IsHexDigit))
                throw new ApiError(400, "checksum must be an MD5");
            FileVersion cur = r.current();
            if (cur != null && cur.checksum.ToLowerInvariant() == key && cur.size == size)
                return "exists";
            if (_store.state.blobs.TryGetValue(key, out have) && have != size)
                throw new ApiError(400, "size " + size + " but the stored data with this checksum has " + have + " bytes");
            FileVersion v = new FileVersion
            {
                version = r.versions.Count + 1, checksum = checksum, sighash = str(it, "sighash") ?? "", size = size, filename = r.name,
                created = DateTime.UtcNow, register_sync = reg && r.dataset == "sync", active = _store.state.blobs.ContainsKey(key)
            };
            bool wasActive = r.state == "active";
            r.versions.Add(v);
            if (v.active)
                r.state = "active";
            r.modified = DateTime.UtcNow;
            if (v.register_sync)
                _store.recordChange(r, wasActive ? "update" : "create", sourceId(c));
            return "success";
        }

        /// <summary>
        /// A new file under parent_resource (the trial's expiry and file limit hold here); a name that
        /// is there already gets a new version instead.
        /// </summary>
        private object fileStore(Call c)
        {
            string dataset = str(c.p, "dataset");
            List<object> items = new List<object>();
            foreach (JToken it in list(c.p, "files"))
            {
                Resource r = null;
                Tuple<string, object> res = attempt(() =>
                {
                    string name = str(it, "file_name");
                    Resource parent = need(c, str(it, "parent_resource"), true);
                    if (parent.dataset != dataset)
                        throw new ApiError(400, "the parent folder is not in dataset " + dataset);
                    checkName(name);
                    r = _store.children(parent.id).FirstOrDefault(x => !x.folder && string.Equals(x.name, name, StringComparison.OrdinalIgnoreCase));
                    if (r != null)
                        return addVersion(c, r, it, flag(c.p, "register_sync"));
                    if (DateTime.UtcNow > trialExpiry(c.account))
                        throw new ApiError(402, "the trial has expired");
                    if (liveFiles(c.account.id).Count() >= _o.trialFiles)
                        throw new ApiError(402, "the trial file limit (" + _o.trialFiles + " files) is reached");
                    Resource made = new Resource { id = Store.newId(), account_id = c.account.id, parent_id = parent.id, name = name, state = "initiated", dataset = dataset, device_id = sourceId(c),
                        created = DateTime.UtcNow, modified = DateTime.UtcNow, backup_id = str(it, "backup_id"), device_path = str(it, "device_path") };
                    string result = addVersion(c, made, it, flag(c.p, "register_sync"));
                    _store.state.resources[made.id] = r = made;
                    return result;
                });
                items.Add(new
                {
                    ikey = str(it, "ikey"), operation_result = res.Item1, resource_id = r != null ? r.id : null, error = res.Item2,
                    checksum = str(it, "checksum"), sighash = str(it, "sighash"), servertime = servertime(nowMicro())
                });
            }
            return new { files = items };
        }

        private object fileStoreVersion(Call c)
        {
            List<object> items = new List<object>();
            foreach (JToken it in list(c.p, "files"))
            {
                Tuple<string, object> res = attempt(() =>
                {
                    Resource r = need(c, str(it, "resource_id"), false);
                    if (flag(it, "delta_upload"))
                        throw new ApiError(501, "the stand-in takes no delta uploads: upload the whole file");
                    return addVersion(c, r, it, flag(c.p, "register_sync"));
                });
                items.Add(new { ikey = str(it, "ikey"), operation_result = res.Item1, resource_id = str(it, "resource_id"), error = res.Item2, servertime = servertime(nowMicro()) });
            }
            return new { files = items };
        }

        #endregion

        #region uploads and downloads

        private static long unixSeconds(DateTime t)
        {
            return (long)Store.unixTime(t);
        }

        private Upload newUpload(Call c, string datakey, bool resumable, TimeSpan life)
        {
            Upload u = new Upload { key = Store.newId(), datakey = (datakey ?? "").ToLowerInvariant(), bucket = _o.uploadBucket, resumable = resumable, account_id = c.account.id, expires = DateTime.UtcNow + life };
            u.done = _store.state.blobs.ContainsKey(u.datakey);
            _store.state.uploads[u.key] = u;
            return u;
        }

        /// <summary>check_keys are MD5s: data already stored (by anyone) needs no upload, the rest gets a signed PUT URL.</summary>
        private object dataCheck(Call c)
        {
            List<object> results = new List<object>();
            foreach (string key in list(c.p, "check_keys").Select(t => (string)t))
            {
                if (key != null && _store.state.blobs.ContainsKey(key.ToLowerInvariant()))
                {
                    results.Add(new { datakey = key, found = true, signed_url = (string)null, signed = (object)null });
                    continue;
                }
                Upload u = newUpload(c, key, false, TimeSpan.FromHours(24));
                long exp = unixSeconds(u.expires);
                string sig = _store.hmac(u.key + ":" + exp);
                string policy = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { key = u.key, datakey = u.datakey, expiration = u.expires })));
                results.Add(new
                {
                    datakey = key, found = false, signed_url = c.baseUrl + "/transfer/signed/" + u.key + "?e=" + exp + "&s=" + sig,
                    signed = new { bucket = u.bucket, key = u.key, policy = policy, signature = sig, acl = "private", GoogleAccessId = "stand-in@" + API_HOST }
                });
            }
            return new { check_results = results };
        }

        private object startUpload(Call c)
        {
            TimeSpan life = TimeSpan.FromDays(7);
            return new
            {
                upload_urls = list(c.p, "data_keys").Select(t => (string)t).Select(key =>
                {
                    Upload u = newUpload(c, key, true, life);
                    return new { data_key = key, upload_key = u.key, upload_url = c.baseUrl + "/transfer/resumable/" + u.key, bucket = u.bucket, url_lifetime = (long)life.TotalSeconds };
                }).ToList()
            };
        }

        private object uploadComplete(Call c)
        {
            return new
            {
                upload_results = list(c.p, "uploads").Select(it =>
                {
                    long have, size = num(it, "filesize");
                    Tuple<string, object> r = attempt(() =>
                    {
                        if (!_store.state.blobs.TryGetValue((str(it, "datakey") ?? "").ToLowerInvariant(), out have))
                            throw new ApiError(404, "no complete upload for this data key");
                        if (size > 0 && size != have)
                            throw new ApiError(400, "filesize " + size + " but " + have + " bytes stored");
                        return "success";
                    });
                    return new { datakey = str(it, "datakey"), operation_result = r.Item1, error = r.Item2 };
                }).ToList()
            };
        }

        /// <summary>A signed GET link, an hour long, to the file's latest version with data.</summary>
        private object fileDownload(Call c)
        {
            List<object> links = new List<object>();
            foreach (string id in list(c.p, "resource_ids").Select(t => (string)t))
            {
                FileVersion v = null;
                Tuple<string, object> r = attempt(() =>
                {
                    v = need(c, id, false).versions.LastOrDefault(x => x.active);
                    if (v == null)
                        throw new ApiError(404, "the file has no uploaded data yet");
                    return "success";
                });
                DateTime expiry = DateTime.UtcNow.AddHours(1);
                string what = id + "/" + (v != null ? v.version : 0);
                string link = v == null ? "" : c.baseUrl + "/transfer/download/" + what + "?e=" + unixSeconds(expiry) + "&s=" + _store.hmac(what + ":" + unixSeconds(expiry));
                links.Add(new { resource_id = id, link = link, link_expiry = expiry, checksum = v != null ? v.checksum : "", size = v != null ? v.size : 0, error = r.Item2 });
            }
            return new { download_links = links };
        }

        /// <summary>Temporary credentials for the log bucket; the S3 handler takes PutObject only with these.</summary>
        private object uploadCredentials(Call c)
        {
            S3Key k = new S3Key
            {
                key_id = "AKIA" + Store.newId().Substring(0, 16).ToUpperInvariant(), secret_key = Store.newId() + Store.newId().Substring(0, 8),
                token = Store.newId() + Store.newId(), account_id = c.account.id, expiry = DateTime.UtcNow.AddHours(1)
            };
            _store.state.s3keys[k.key_id] = k;
            return new { upload_bucket = _o.logBucket, key_id = k.key_id, secret_key = k.secret_key, token = k.token, expiry = k.expiry };
        }

        #endregion

        #region sync and backup

        /// <summary>
        /// The account's sync events after last_check, oldest first, at most limit. microtime is the
        /// last event's when the page is full (ask again from there), otherwise the server's now.
        /// </summary>
        private object syncChanges(Call c)
        {
            JToken lc = c.p["last_check"];
            double since = lc != null && (lc.Type == JTokenType.Float || lc.Type == JTokenType.Integer) ? (double)lc : 0;
            long limit = num(c.p, "limit") > 0 ? num(c.p, "limit") : 500;
            // Microtimes are 10 microseconds apart at least: half of that absorbs a client's rounding.
            List<Change> page = _store.state.changes.Where(x => x.account_id == c.account.id && x.microtime > since + 0.000005)
                .OrderBy(x => x.microtime).Take((int)Math.Min(limit, int.MaxValue)).ToList();
            return new { events = page, microtime = page.Count == limit ? page[page.Count - 1].microtime : _store.nextMicrotime() };
        }

        private Backup ownBackup(Call c)
        {
            Backup b;
            Device d;
            string id = str(c.p, "backup_id");
            if (id == null || !_store.state.backups.TryGetValue(id, out b) || !_store.state.devices.TryGetValue(b.device_id, out d) || d.account_id != c.account.id)
                throw new ApiError(404, "backup not found");
            b.updated = DateTime.UtcNow;
            return b;
        }

        private object backupId(Call c)
        {
            Backup b = new Backup { id = Store.newId(), device_id = requireDevice(c).id, type = str(c.p, "backup_type"), state = "created", created = DateTime.UtcNow, updated = DateTime.UtcNow };
            _store.state.backups[b.id] = b;
            return new { backup_id = b.id };
        }

        private object backupInitiate(Call c)
        {
            Backup b = ownBackup(c);
            b.initiated = true;
            b.type = str(c.p, "backup_type") ?? b.type;
            b.state = "initiated";
            return new { success = true, backup_id = b.id };
        }

        private object backupState(Call c)
        {
            Backup b = ownBackup(c);
            b.state = str(c.p, "state");
            b.percent = (int)num(c.p, "percent");
            b.comment = str(c.p, "comment");
            b.added_files = num(c.p, "added_files");
            b.added_folders = num(c.p, "added_folders");
            b.changed_files = num(c.p, "changed_files");
            b.changed_folders = num(c.p, "changed_folders");
            return new { };
        }

        #endregion
    }
}
