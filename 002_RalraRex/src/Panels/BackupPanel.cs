using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RalraRex.Brands;
using RalraRex.Controls;
using RalraRex.Controls.SkinV2;
using RalraRex.InterApp.Remoting.ClientServer;
using RalraRex.InterApp.Remoting.RemotedObjects;
using RalraRex.Utilities;
using SharedStack.InterApp.Remoting.RemotedObjects;

namespace RalraRex.Panels
{
    /// <summary>
    /// The backup-progress screen: the service's running backup, with Pause or Resume and Stop
    /// sent to the service. A manual pause is stored for the scheduler, which otherwise resumes
    /// a paused backup by itself.
    /// </summary>
    public class BackupPanel : FastDrawPictureBox
    {
        public BackupProgressPanel progressPanel;
        private ShadowLabel titleLabel;
        private RalraRex.Controls.SkinV2.Button pauseButton;
        private RalraRex.Controls.SkinV2.Button resumeButton;
        private RalraRex.Controls.SkinV2.Button stopButton;
        private SingleCommanderClient commander = new SingleCommanderClient();

        public BackupPanel()
        {
            SuspendLayout();
            titleLabel = ScreenParts.label("Backup in Progress", 17F, true, 44, 20, 400, 23);
            titleLabel.ForeColor = Color.Black;
            progressPanel = new BackupProgressPanel();
            progressPanel.Location = new Point(13, 58);
            pauseButton = ScreenParts.button("Pause", 383, 205, pauseButton_MouseClick);
            resumeButton = ScreenParts.button("Resume", 383, 205, resumeButton_MouseClick);
            stopButton = ScreenParts.button("Stop", 487, 205, stopButton_MouseClick);
            resumeButton.Visible = false;
            Controls.AddRange(new Control[] { titleLabel, progressPanel, pauseButton, resumeButton, stopButton });
            ScreenParts.fixSize(this);
            ResumeLayout(false);
        }

        /// <summary>
        /// Shows Pause or Resume and the title for the service's backup state.
        /// </summary>
        public void setBackupState()
        {
            RemoteCommands.BackupState state = SafeClientCommands.getBackupState();
            pauseButton.Visible = state == RemoteCommands.BackupState.RUNNING;
            resumeButton.Visible = state == RemoteCommands.BackupState.PAUSED;
            titleLabel.text = state == RemoteCommands.BackupState.PAUSED ? "Your Backup is Paused" : state == RemoteCommands.BackupState.STOPPED ? "Stopping Backup..." : "Backup in Progress";
        }

        private void pauseButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The scheduler keeps a backup paused while manualBackupPause is true.
                KVStore.SetValue(KVStore.KVKey.manualBackupPause, bool.TrueString);
                KVStore.SetValue(KVStore.KVKey.manualBackupResume, bool.FalseString);
                send(SafeClientCommands.COMMAND.PAUSE_BACKUP);
            }
        }

        private void resumeButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // manualBackupResume lets a backup go on while the user is active, when backups
                // otherwise wait for the user to be away.
                KVStore.SetValue(KVStore.KVKey.manualBackupPause, bool.FalseString);
                KVStore.SetValue(KVStore.KVKey.manualBackupResume, bool.TrueString);
                send(SafeClientCommands.COMMAND.RESUME_BACKUP);
            }
        }

        private void stopButton_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A manual pause ends with the backup, so it cannot hold back the next one.
                KVStore.SetValue(KVStore.KVKey.manualBackupPause, bool.FalseString);
                send(SafeClientCommands.COMMAND.STOP_BACKUP);
            }
        }

        private void send(SafeClientCommands.COMMAND command)
        {
            Logger.logMessage("App sent " + command, Logger.LogFile.Manual);
            commander.runCommandAsync(command);
        }
    }

    /// <summary>
    /// A backup's progress: the overall bar, files and bytes done, and the file being sent. While
    /// on a window it re-reads the progress object every second on a worker thread, since a
    /// remoted object answers over the connection.
    /// </summary>
    public class BackupProgressPanel : RalraRex.Controls.SkinV2.Panel
    {
        private RemoteBackupProgress progress;
        private int reading;
        private System.Windows.Forms.Timer refreshTimer = new System.Windows.Forms.Timer();
        private RalraRex.Controls.SkinV2.ProgressBar totalProgressBar = new RalraRex.Controls.SkinV2.ProgressBar();
        private ShadowLabel percentLabel = ScreenParts.label("0%", 12.25F, true, 478, 14, 70, 18);
        private ShadowLabel filesLabel = ScreenParts.label("Preparing...", 12.25F, false, 18, 64, 260, 18);
        private ShadowLabel bytesLabel = ScreenParts.label("", 12.25F, false, 290, 64, 256, 18);
        private ShadowLabel currentFileLabel = ScreenParts.label("", 11F, false, 18, 94, 528, 36);

        public BackupProgressPanel()
        {
            panelColor = Color.FromArgb(230, 244, 251);
            ForeColor = Color.FromArgb(55, 55, 55);
            Size = new Size(564, 136);
            totalProgressBar.AnimatePattern = totalProgressBar.AnimateProgress = true;
            totalProgressBar.PatternAnimationSpeed = 0.6F;
            totalProgressBar.ProgressAnimationSpeed = 2F;
            totalProgressBar.colorThemeType = RalraRex.Controls.SkinV2.ProgressBar.ColorThemeType.Green;
            totalProgressBar.BackColor = Color.Transparent;
            totalProgressBar.Location = new Point(18, 38);
            totalProgressBar.Size = new Size(528, 19);
            bytesLabel.textAlignment = ContentAlignment.TopRight;
            percentLabel.textAlignment = ContentAlignment.TopRight;
            Controls.AddRange(new Control[] { ScreenParts.label("Overall Progress", 12.25F, true, 18, 14, 300, 18), percentLabel, totalProgressBar, filesLabel, bytesLabel, currentFileLabel });
            refreshTimer.Interval = 1000;
            refreshTimer.Tick += delegate { if (FindForm() != null) updateDisplay(); };
            refreshTimer.Start();
        }

        public void setProgressObject(RemoteBackupProgress progress)
        {
            this.progress = progress;
        }

        public void updateDisplay()
        {
            RemoteBackupProgress p = progress;
            if (p == null || !IsHandleCreated || Interlocked.Exchange(ref reading, 1) == 1)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    int files = p.filesComplete, totalFiles = p.totalFiles;
                    long bytes = p.bytesComplete, totalBytes = p.totalBytes;
                    string fileName = p.currentFileName;
                    BeginInvoke((MethodInvoker)delegate
                    {
                        float done = totalBytes > 0 ? (float)bytes / totalBytes : totalFiles > 0 ? (float)files / totalFiles : 0;
                        totalProgressBar.value = done;
                        percentLabel.text = string.Format("{0:0%}", Math.Min(1, done));
                        filesLabel.text = string.Format("{0:N0} of {1:N0} files", files, totalFiles);
                        bytesLabel.text = Converters.autoConvertBytes(bytes) + " of " + Converters.autoConvertBytes(totalBytes);
                        currentFileLabel.text = fileName ?? "";
                    });
                }
                catch (Exception) { }
                finally { reading = 0; }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                refreshTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The pieces the screens are built from, in the look of the designer-made panels.
    /// </summary>
    internal static class ScreenParts
    {
        internal static ShadowLabel label(string text, float size, bool bold, int x, int y, int width, int height)
        {
            ShadowLabel label = new ShadowLabel();
            label.BackColor = Color.Transparent;
            label.drawShadow = true;
            label.antiAlias = bold;
            label.Font = new Font("Microsoft Sans Serif", size, bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
            label.Location = new Point(x, y);
            label.Size = new Size(width, height);
            label.text = text;
            return label;
        }

        internal static RalraRex.Controls.SkinV2.Button button(string text, int x, int y, MouseEventHandler click)
        {
            RalraRex.Controls.SkinV2.Button button = new RalraRex.Controls.SkinV2.Button();
            button.BackColor = Color.Transparent;
            button.buttonStyle = Brand.appButtonStyle;
            button.Font = new Font("Microsoft Sans Serif", 13F, FontStyle.Bold, GraphicsUnit.Pixel);
            button.ForeColor = Color.FromArgb(79, 103, 121);
            button.Location = new Point(x, y);
            button.Size = new Size(90, 26);
            button.radius = 3F;
            button.showBackground = true;
            button.text = text;
            if (click != null)
            {
                button.MouseClick += click;
            }
            return button;
        }

        /// <summary>
        /// The content area's size, which the window sizes itself to, as on the home screen.
        /// </summary>
        internal static void fixSize(UserControl panel)
        {
            panel.AutoScaleMode = AutoScaleMode.None;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.ForeColor = Color.FromArgb(116, 116, 116);
            panel.MinimumSize = panel.MaximumSize = panel.Size = new Size(590, 247);
            panel.Padding = new Padding(10, 0, 10, 10);
        }
    }
}
