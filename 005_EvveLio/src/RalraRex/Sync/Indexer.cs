/*
 * Walks the local sync folder on a low-priority background thread and turns what it finds into
 * outgoing queue work. Subfolders without a known resource id become MAKE_DIR actions, files go to
 * the upload queue, and journal entries whose folder or file is gone from disk become DELETE
 * actions. Each pass runs the cache cleanup (at most hourly), then the recursive scan, then
 * OnIndexerComplete. When IndexerComplete has a subscriber, that call starts a 120-second timer
 * that calls startIndexing again. abortIndexing raises _stopThread, which the scan checks between
 * items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalraRex.DatabaseV2.ResultObjects;

namespace RalraRex.Sync
{
    public class Indexer
    {
        #region Events
        public delegate void IndexerCompleteEvent(object sender, EventArgs e);
        public event IndexerCompleteEvent IndexerComplete;
        #endregion

        #region Members
        protected string _syncPath;
        protected System.Threading.Thread _indexThread;
        protected bool _stopThread;
        RemoteData.FileManagement.FileManagement _fileManagement;
		QueueMarshall _queueMarshall;
        System.Timers.Timer _indexTimer;
		/// <summary>
		/// Starts at DateTime.MinValue, so the first removeRedundantCache call always does its
		/// work.
		/// </summary>
		DateTime _lastCacheClearup;
		#endregion
		#region Constructor and Destructor
        public Indexer()
        {
			_fileManagement = new RemoteData.FileManagement.FileManagement (EvveLio.Request.RequestObjects.DataSet.sync);
			_syncPath = SharedStack.GlobalSettings.Settings.GetSetting (SharedStack.GlobalSettings.Settings.SettingKey.SyncFolderPath).value;

			_queueMarshall = new QueueMarshall (Initiator.INDEXER);
		}
		public void Dispose()
		{
			if (_indexTimer != null)
				_indexTimer.Dispose ();
			if (_fileManagement != null)
				_fileManagement.Dispose ();
			if (_queueMarshall != null)
				_queueMarshall.Dispose ();
		}
		#endregion

		public bool isRunning()
		{
			if (_indexThread != null && _indexThread.IsAlive)
				return true;
			return false;
		}

		public void startIndexing()
		{
			// Keeps a timer tick that arrives during a running pass from starting a second index
			// thread.
			if (isRunning()) return;
			try
			{
                Utilities.Logger.logMessage("starting sync index thread", Utilities.Logger.LogFile.INDEXER);
				if (_indexThread != null && _indexThread.IsAlive)
					return;
                _indexThread = new System.Threading.Thread(new System.Threading.ThreadStart(index));
				_indexThread.IsBackground = true;
				_indexThread.Name = "IndexThread";
				_indexThread.Priority = System.Threading.ThreadPriority.Lowest;
				_indexThread.Start();
			}
			catch (Exception ex)
			{
				Utilities.Logger.logException(ex, Utilities.Logger.LogFile.SYNC);
			}
		}
		/// <summary>
		/// Asks the scan to stop, gives it 300 ms plus up to 2 s to return on its own, then aborts
		/// the thread; errors from the join or abort are swallowed.
		/// </summary>
		public void abortIndexing()
		{
			if (isRunning())
			{
				_stopThread = true;
                Utilities.Logger.logMessage("index thread attempting abort", Utilities.Logger.LogFile.INDEXER);
				try
				{
					System.Threading.Thread.Sleep(300);
					_indexThread.Join(2000);
					_indexThread.Abort();
				}
				catch (Exception) { }
			}
		}

		protected virtual void OnIndexerComplete(object sender, EventArgs e)
		{
            Utilities.Logger.logMessage("index completed", Utilities.Logger.LogFile.INDEXER);
			// Without a subscriber no timer is started here, so no later pass gets scheduled by
			// this method.
			if (IndexerComplete != null)
			{
                Utilities.Logger.logMessage("index timer starting", Utilities.Logger.LogFile.INDEXER);				
				try
				{
					// The previous timer is stopped and disposed first, so repeated completions
					// leave a single timer; AutoReset is left at its default, and overlapping
					// ticks are turned away by isRunning.
					if (_indexTimer != null)
					{
						_indexTimer.Stop();
						_indexTimer.Dispose();
					}
				}
				catch { }

				try
				{
					_indexTimer = new System.Timers.Timer();
					_indexTimer.Interval = 120000;
					_indexTimer.Enabled = true;
					_indexTimer.Elapsed += new System.Timers.ElapsedEventHandler(_indexTimer_Elapsed);
					_indexTimer.Start();
				    Utilities.Logger.logMessage("index timer started", Utilities.Logger.LogFile.INDEXER);
					IndexerComplete(sender, e);
				}
				catch (Exception ex)
				{
					Utilities.Logger.logException(ex, Utilities.Logger.LogFile.SYNC);
				}
			}
		}

		private void _indexTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			startIndexing();
		}
		protected void index()
		{
			try
			{
                Utilities.Logger.logMessage("index started", Utilities.Logger.LogFile.INDEXER);

				removeRedundantCache();
                
                Utilities.Logger.logMessage("Done removing redundant cache", Utilities.Logger.LogFile.INDEXER);
                Utilities.Logger.logMessage("scanning sync folder", Utilities.Logger.LogFile.INDEXER);

				scanFolder(_syncPath);

                Utilities.Logger.logMessage("Done scanning sync folder", Utilities.Logger.LogFile.INDEXER);

				OnIndexerComplete(this, new EventArgs());
			}
			catch (Exception ex)
			{
				Utilities.Logger.logException(ex, Utilities.Logger.LogFile.SYNC);
			}
		}

		/// <summary>
		/// Depth-first: each subfolder is handled and recursed into before its next sibling, and
		/// this folder's files are queued only after all its subfolders. Between items it sleeps
		/// 100 ms, and while indexerShouldWait is true it polls every 10 s.
		/// </summary>
		protected void scanFolder(String folder)
		{
			if (_stopThread) { return; }
			try
			{
				foreach (string f in System.IO.Directory.GetDirectories(folder))
				{
					System.Threading.Thread.Sleep(100);
					if (_stopThread) { return; }
					while (_queueMarshall.indexerShouldWait())
					{
						System.Threading.Thread.Sleep(10000);
					}

					string resourceId = _fileManagement.getResourceIdByPath(f);

					// A null or empty id means the folder has no journal entry, so a MAKE_DIR with
					// the local path is queued; the recursion still goes into it.
					if (String.IsNullOrEmpty(resourceId))
						_queueMarshall.addOutgoingAction(EvveLio.Request.RequestObjects.ResourceType.folder, ActionType.MAKE_DIR, f, "", "");
					scanFolder (f);
				}
			}
			catch (Exception )
			{
				//exception could be caused by IO error, should be ignored
			}
			
            // An exception from GetDirectories or inside the loop only ends the subfolder walk;
            // this file step still runs. The root's files are always queued, other folders' files
            // only when folderRequiresUpdate returns true.
            if (_fileManagement.folderRequiresUpdate(folder) || folder == _syncPath)
            {
				// If GetFiles fails, the array stays empty and no file is queued.
				string[] files = new string[0];
				try
				{
					files = System.IO.Directory.GetFiles(folder);
				}
				catch (Exception ) 
				{
					//exception could be caused by IO error, should be ignored
				}

				foreach (string f in files)
                {
					System.Threading.Thread.Sleep(100);
					// break leaves the file loop, and nothing follows it, so it ends this call the
					// same way return would.
					if (_stopThread) { break; }
                    while (_queueMarshall.indexerShouldWait())
                    {
                        System.Threading.Thread.Sleep(10000);
                    }

					_queueMarshall.addToUploadQueue(f);
				}
            }

		}
		
		#region RemoveRedundantCache

		/// <summary>
		/// Throttled to once an hour: a last run at 10:00 and a call at 10:40 gives 0.67 h and
		/// returns at once. It checks files directly under the root, then each folder row from the
		/// journal. A folder whose directory is gone gets an outgoing DELETE with its journal path
		/// and resource id; otherwise its files are checked.
		/// </summary>
		protected void removeRedundantCache()
		{
			if ((DateTime.UtcNow - _lastCacheClearup).TotalHours < 1) { return; }
			// The timestamp is taken before the work, so a pass that fails partway still counts
			// toward the hour.
			_lastCacheClearup = DateTime.UtcNow;

            Utilities.Logger.logMessage("removing redundant cache", Utilities.Logger.LogFile.INDEXER);
			removeRedundantFiles("{syncfolder}");

			{//read cached data & delete out of sync resources
                // Folder rows are those with an empty hash; path and fileName are joined into the
                // single path column that iFolder receives.
                string sql = @"SELECT path || fileName as path, resourceId FROM file_journal WHERE (path like '{syncfolder}\' AND fileName not like '{syncfolder}\') AND length(hash)=0 AND path like '{syncfolder}\%';";
				{
					List<object> folders = DatabaseV2.CollectionQueries.GetQueryResult(sql, DatabaseV2.DB.file_cache, typeof(iFolder));
					foreach (iFolder f in folders)
					{
						String syncFilePath = _fileManagement.syncPathToFileSystemPath(f.path);

						if (!Directory.Exists(syncFilePath))
						{
							_queueMarshall.addOutgoingAction(EvveLio.Request.RequestObjects.ResourceType.folder, ActionType.DELETE, f.path, "", f.resourceId);
						}
						else
						{
							removeRedundantFiles(f.path);
						}

					}
                    try
                    {
                        folders = null;
                    }
                    catch(System.Exception ex)
                    { 

                    }
				}
			}
		}

		/// <summary>
		/// Row shape the file query results are mapped into, filled from the path and resourceId
		/// columns.
		/// </summary>
		private class iFile
		{
			public string resourceId { get; set; }
			public string path = "";
		}
		
		/// <summary>
		/// Only for folders where folderRequiresUpdate is true. It selects journal rows directly
		/// under parentFolder with a 32-character hash, the length of an MD5 hex string. For each
		/// one missing on disk it queues an outgoing file DELETE that carries the file-system path
		/// rather than the journal path.
		/// </summary>
		private void removeRedundantFiles(string parentFolder)
		{
			if (_fileManagement.folderRequiresUpdate(parentFolder))
			{
				String sql = String.Format(@"SELECT path || fileName as path, resourceId FROM file_journal WHERE path like '{0}\' AND length(hash)=32", Database.DBUtils.sqliteEscapeString(parentFolder));
				{
					List<object> files = DatabaseV2.CollectionQueries.GetQueryResult(sql, DatabaseV2.DB.file_cache, typeof(iFile));
					foreach (iFile f in files)
					{
						String syncFilePath = _fileManagement.syncPathToFileSystemPath(f.path);
						
						if (!File.Exists(syncFilePath))
						{
							_queueMarshall.addOutgoingAction(EvveLio.Request.RequestObjects.ResourceType.file, ActionType.DELETE, syncFilePath, "", f.resourceId);
						}
					}
					files.Clear();
                    files = null;
				}
			}

		}

        #endregion
    }
}
