using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RalraRex.Controls;
using RalraRex.Controls.SkinV2;
using RalraRex.RemoteData.Backup;
using RalraRex.Utilities;
using SharedStack.InterApp.Remoting.RemotedObjects;
using SharedStack.RemoteData.Backup;

namespace RalraRex.Panels
{
    /// <summary>
    /// The drag &amp; drop screen. The window passes drags over it to dragDropPanel.
    /// </summary>
    public class DragDropPanelContainer : FastDrawPictureBox
    {
        public DragDropPanel dragDropPanel;

        public DragDropPanelContainer(ButtonStyle buttonStyle)
        {
            SuspendLayout();
            ShadowLabel titleLabel = ScreenParts.label("Drag & Drop Backup", 17F, true, 44, 20, 400, 23);
            titleLabel.ForeColor = Color.Black;
            dragDropPanel = new DragDropPanel(buttonStyle);
            dragDropPanel.Location = new Point(13, 58);
            Controls.AddRange(new Control[] { titleLabel, dragDropPanel });
            ScreenParts.fixSize(this);
            ResumeLayout(false);
        }

        public void cancelAsync()
        {
            dragDropPanel.cancelAsync();
        }
    }

    /// <summary>
    /// Backs up the files and folders dropped on the window at once, in this process, showing
    /// the progress with a Cancel button. When the licence allows no backup (a trial past its
    /// end or its file limit) nothing is backed up and DragDropReachedTrialLimit is raised.
    /// </summary>
    public class DragDropPanel : RalraRex.Controls.SkinV2.Panel
    {
        public event EventHandler DragDropOperationComplete;
        public event EventHandler DragDropReachedTrialLimit;

        private static readonly Color idleColor = Color.FromArgb(230, 244, 251);
        private ShadowLabel hintLabel = ScreenParts.label("", 16.25F, true, 18, 50, 528, 40);
        private BackupProgressPanel progressPanel = new BackupProgressPanel();
        private RalraRex.Controls.SkinV2.Button cancelButton;
        private volatile BackupAsync backup;
        private volatile bool cancelled;

        public DragDropPanel(ButtonStyle buttonStyle)
        {
            Size = new Size(564, 176);
            ForeColor = Color.FromArgb(55, 55, 55);
            hintLabel.textAlignment = ContentAlignment.MiddleCenter;
            progressPanel.Location = new Point(0, 0);
            cancelButton = ScreenParts.button("Cancel", 474, 144, cancelButton_MouseClick);
            cancelButton.buttonStyle = buttonStyle;
            Controls.AddRange(new Control[] { hintLabel, progressPanel, cancelButton });
            showIdle();
        }

        public void DragDropPanel_DragEnter(object sender, DragEventArgs e)
        {
            if (backup == null)
            {
                panelColor = Color.FromArgb(205, 232, 247);
                hintLabel.text = "Release to back up now";
            }
        }

        public void DragDropPanel_DragLeave(object sender, EventArgs e)
        {
            if (backup == null)
            {
                showIdle();
            }
        }

        public void DragDropPanel_DragDrop(object sender, DragEventArgs e)
        {
            string[] paths = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (backup != null || paths == null || paths.Length == 0)
            {
                DragDropPanel_DragLeave(sender, e);
                return;
            }
            RemoteBackupProgress progress = new RemoteBackupProgress();
            backup = new BackupAsync(new RemotingBackupProgressReporter(), progress);
            cancelled = false;
            progressPanel.setProgressObject(progress);
            progressPanel.updateDisplay();
            panelColor = idleColor;
            hintLabel.Visible = false;
            progressPanel.Visible = cancelButton.Visible = true;
            Thread thread = new Thread(() => backupDropped(paths, progress));
            thread.Name = "Drag Drop Backup";
            thread.IsBackground = true;
            thread.Start();
        }

        private void backupDropped(string[] paths, RemoteBackupProgress progress)
        {
            EventHandler raised = null;
            string result = "";
            try
            {
                Logger.logMessage("App drag drop backup of " + paths.Length + " items", Logger.LogFile.Manual);
                if (backup.runBackup(paths) == RunBackupReturnCode.NO_SUBSCRIPTION)
                {
                    raised = DragDropReachedTrialLimit;
                    result = "Your plan does not allow more backups. ";
                }
                else
                {
                    while (backup.isRunning())
                    {
                        Thread.Sleep(250);
                    }
                    raised = cancelled ? null : DragDropOperationComplete;
                    result = string.Format("{0:N0} of {1:N0} new or changed files backed up. ", progress.filesComplete, progress.totalFiles);
                }
            }
            catch (Exception ex)
            {
                Logger.logException(ex, Logger.LogFile.APP);
            }
            backup = null;
            try
            {
                Invoke((MethodInvoker)delegate
                {
                    showIdle();
                    hintLabel.text = result + hintLabel.text;
                });
            }
            catch (Exception) { }
            if (raised != null)
            {
                raised(this, EventArgs.Empty);
            }
        }

        private void cancelButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                cancelAsync();
            }
        }

        public void cancelAsync()
        {
            BackupAsync running = backup;
            if (running != null)
            {
                // Stopping waits for the file under way, so it does not hold up the window.
                cancelled = true;
                ThreadPool.QueueUserWorkItem(delegate { running.stopBackup(); });
            }
        }

        private void showIdle()
        {
            panelColor = idleColor;
            hintLabel.text = "Drop files or folders here to back them up now";
            hintLabel.Visible = true;
            progressPanel.Visible = cancelButton.Visible = false;
        }
    }
}
