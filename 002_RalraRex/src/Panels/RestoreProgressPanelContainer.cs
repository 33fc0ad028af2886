using System;
using System.Drawing;
using System.Threading;
using RalraRex.Controls;
using RalraRex.Utilities;
using EvveLio.Request.RequestObjects;

namespace RalraRex.Panels
{
    /// <summary>
    /// The restore screen once a restore starts: its progress with a Stop button, then the
    /// complete screen. Completing a restore sends its figures to the server.
    /// </summary>
    public class RestoreProgressPanelContainer : FastDrawPictureBox
    {
        public RestoreCompletePanel restoreCompletePanel1;
        public RalraRex.Controls.SkinV2.Button stopButton;
        private RestoreProgressPanel restoreProgressPanel1;

        public RestoreProgressPanelContainer()
        {
            SuspendLayout();
            restoreProgressPanel1 = new RestoreProgressPanel();
            restoreProgressPanel1.Location = new Point(13, 10);
            restoreProgressPanel1.panelColor = Color.FromArgb(230, 244, 251);
            stopButton = ScreenParts.button("Stop", 487, 205, null);
            restoreCompletePanel1 = new RestoreCompletePanel();
            restoreCompletePanel1.Location = new Point(0, 0);
            restoreCompletePanel1.Visible = false;
            Controls.AddRange(new System.Windows.Forms.Control[] { restoreProgressPanel1, stopButton, restoreCompletePanel1 });
            ResumeLayout(false);
        }

        public void setStarted()
        {
            restoreCompletePanel1.Visible = false;
            restoreProgressPanel1.updateProgress(new RestoreProgress());
            restoreProgressPanel1.Visible = stopButton.Visible = true;
        }

        public void updateProgress(RestoreProgress progress)
        {
            restoreProgressPanel1.updateProgress(progress);
        }

        public void setComplete(RestoreProgress progress)
        {
            restoreProgressPanel1.Visible = stopButton.Visible = false;
            restoreCompletePanel1.setStats(progress);
            restoreCompletePanel1.Visible = true;
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    ALTANIXClient client = new ALTANIXClient(SystemInfo.getResourceDir(), DataSet.Production, true);
                    client.sendRestoreStats(progress.filesComplete, progress.bytesComplete, progress.startTime, DateTime.Now, progress.filesComplete == progress.totalFiles, Settings.cachedSettings.ComputerSourceID);
                    client.Dispose();
                }
                catch (Exception ex)
                {
                    Logger.logException(ex, Logger.LogFile.suspicious);
                }
            });
        }
    }

    /// <summary>
    /// A restore's figures: what was queued, what is done and the file under way.
    /// </summary>
    public class RestoreProgress
    {
        public DateTime startTime = DateTime.Now;
        public int totalFiles;
        public long totalBytes;
        public int filesComplete;
        public long bytesComplete;
        public string currentFileName = "";
        public long currentFileBytes;
        public long currentFileBytesComplete;
        public bool queueingComplete;
        public bool restoreComplete;

        public float currentFilePercent
        {
            get { return currentFileBytes > 0 ? Math.Min(1f, (float)currentFileBytesComplete / currentFileBytes) : 0f; }
        }

        public float totalPercent
        {
            get { return totalBytes > 0 ? Math.Min(1f, (float)realTimeBytesComplete / totalBytes) : 0f; }
        }

        public long realTimeBytesComplete
        {
            get { return bytesComplete + currentFileBytesComplete; }
        }

        public long realTimeBytesPending
        {
            get { return Math.Max(0, totalBytes - realTimeBytesComplete); }
        }
    }

    /// <summary>
    /// Ends the walk that queues a restore when the user stops it.
    /// </summary>
    public class AbortException : Exception
    {
        public AbortException(string message)
            : base(message)
        {
        }
    }
}
