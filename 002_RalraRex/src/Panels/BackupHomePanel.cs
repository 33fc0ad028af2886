/*
 * Shows a fixed-size home panel with a backup-complete title, a caption giving the number of files
 * backed up and the space they use, a version label, and an embedded stats panel. The constructor
 * subscribes to the static settings-changed event, and each change triggers a refresh. A refresh
 * queues updateStats on the thread pool and separately refreshes the stats panel. updateStats
 * reads the cached totals, builds the texts off the UI thread, and then hands the label updates to
 * the UI thread through Invoke. Dispose removes the event handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using RalraRex.Brands;
using RalraRex.Controls;
using RalraRex.Controls.SkinV2;
using RalraRex.Panels;
using RalraRex.ResourceLimits;
using RalraRex.Utilities;

namespace RalraRex.Panels
{
    public class BackupHomePanel : FastDrawPictureBox
    {
        private System.ComponentModel.IContainer components;
        private ShadowLabel titleLabel;
        private ShadowLabel captionLabel;
        private FastDrawPictureBox tickPicBox;
        private ShadowLabel versionLabel;
        public BackupStatsPanel backupStatsPanel1;

        public BackupHomePanel()
        {
            InitializeComponent();

            versionLabel.text = "Version " + AppInfo.displayVersion;


            // The static event keeps a reference to this panel until Dispose unsubscribes it.
            Settings.SettingsChaged += new EventHandler(Settings_SettingsChaged);


        }

        void Settings_SettingsChaged(object sender, EventArgs e)
        {
            updateStatsAsync();
        }

        public void updateStatsAsync()
        {
            try
            {
                // A failure to queue the work is swallowed, so the stats panel below is refreshed
                // either way.
                ThreadPool.QueueUserWorkItem(new WaitCallback(updateStats));
            }
            catch (Exception) { }

            backupStatsPanel1.updateStatsAsync();
        }

        private void updateStats(object o)
        {
            try
            {
                long totalFilesBackedUp = Settings.cachedSettings.BackupFileCount;
                long totalSpaceUsed = Settings.cachedSettings.BackupSpaceUsed;

                // on trials, use the local totals when they are higher
                if (Settings.isTrial)
                {
                    // Each total becomes the larger of the cached and local values, so 10 cached
                    // files and 12 local ones show 12.
                    BackupQuickStat backupQuickStat = ResourceLimits.ResourceLimits.getBackupStats();

                    if (totalFilesBackedUp < backupQuickStat.fileCount)
                    {
                        totalFilesBackedUp = backupQuickStat.fileCount;
                    }

                    if (totalSpaceUsed < backupQuickStat.totalSize)
                    {
                        totalSpaceUsed = backupQuickStat.totalSize;
                    }
                }

                // The format receives three arguments: the count, "file" only when the count is
                // exactly 1 (so 0 gives "files"), and the byte total converted to a readable size.
                string captionLabelText = string.Format(
                    Brand.homePanelCaptionFormatString,
                   //files
                    totalFilesBackedUp, (totalFilesBackedUp == 1 ? "file" : "files"),
                    //space used
                    Converters.autoConvertBytes(totalSpaceUsed));

                string versionString = "Version " + AppInfo.displayVersion;
                ContentAlignment versionAlign = ContentAlignment.BottomRight;

                if (!String.IsNullOrEmpty(Settings.cachedSettings.PoweredBy))
                {
                    // PoweredBy text is set off from the version line by one blank line.
                    versionString += Environment.NewLine + Environment.NewLine + Settings.cachedSettings.PoweredBy;
                }

                MethodInvoker del = delegate
                {
                    captionLabel.text = captionLabelText;


                    versionLabel.text = versionString;
                    versionLabel.textAlignment = versionAlign;


                };


                // Invoke blocks this worker until the UI thread has run the delegate, and an
                // exception thrown there falls into the empty catch below.
                Invoke(del);


            }
            catch (Exception) { };
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a fresh delegate works because delegates compare equal by target and
                // method.
                Settings.SettingsChaged -= new EventHandler(Settings_SettingsChaged);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Minimum and maximum sizes equal the size, which pins the panel at 590 by 247.
        /// </summary>
        private void InitializeComponent()
        {
            this.versionLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.tickPicBox = new RalraRex.Controls.FastDrawPictureBox();
            this.captionLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.titleLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.backupStatsPanel1 = new BackupStatsPanel();
            this.SuspendLayout();
            // 
            // versionLabel
            // 
            this.versionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.versionLabel.antiAlias = false;
            this.versionLabel.autoSize = false;
            this.versionLabel.BackColor = System.Drawing.Color.Transparent;
            this.versionLabel.drawShadow = true;
            this.versionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.versionLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.versionLabel.Location = new System.Drawing.Point(377, 10);
            this.versionLabel.Margin = new System.Windows.Forms.Padding(3, 3, 4, 3);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(199, 55);
            this.versionLabel.TabIndex = 18;
            this.versionLabel.text = "Version 1.4.0.6";
            this.versionLabel.textAlignment = System.Drawing.ContentAlignment.BottomRight;
            this.versionLabel.useGradient = false;
            // 
            // tickPicBox
            // 
            this.tickPicBox.BackColor = System.Drawing.Color.Transparent;
            this.tickPicBox.BackgroundImage = global::RalraRex.Properties.Resources.blackTick;
            this.tickPicBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.tickPicBox.Location = new System.Drawing.Point(18, 23);
            this.tickPicBox.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.tickPicBox.Name = "tickPicBox";
            this.tickPicBox.Size = new System.Drawing.Size(19, 18);
            this.tickPicBox.TabIndex = 17;
            // 
            // captionLabel
            // 
            this.captionLabel.antiAlias = false;
            this.captionLabel.autoSize = true;
            this.captionLabel.BackColor = System.Drawing.Color.Transparent;
            this.captionLabel.drawShadow = true;
            this.captionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.captionLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.captionLabel.Location = new System.Drawing.Point(47, 46);
            this.captionLabel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.captionLabel.Name = "captionLabel";
            this.captionLabel.Size = new System.Drawing.Size(249, 18);
            this.captionLabel.TabIndex = 15;
            this.captionLabel.text = "You have 0 files backup up using 0 Bytes";
            this.captionLabel.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.captionLabel.useGradient = false;
            // 
            // titleLabel
            // 
            this.titleLabel.antiAlias = true;
            this.titleLabel.autoSize = true;
            this.titleLabel.BackColor = System.Drawing.Color.Transparent;
            this.titleLabel.drawShadow = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.titleLabel.ForeColor = System.Drawing.Color.Black;
            this.titleLabel.gradientColor = System.Drawing.Color.Blue;
            this.titleLabel.Location = new System.Drawing.Point(44, 20);
            this.titleLabel.Margin = new System.Windows.Forms.Padding(4);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(216, 23);
            this.titleLabel.TabIndex = 14;
            this.titleLabel.TabStop = false;
            this.titleLabel.text = "Your Backup is Complete";
            this.titleLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.titleLabel.useGradient = false;
            // 
            // backupStatsPanel1
            // 
            this.backupStatsPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.backupStatsPanel1.BackColor = System.Drawing.Color.Transparent;
            this.backupStatsPanel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(116)))), ((int)(((byte)(116)))), ((int)(((byte)(116)))));
            this.backupStatsPanel1.Location = new System.Drawing.Point(13, 82);
            this.backupStatsPanel1.Margin = new System.Windows.Forms.Padding(3, 16, 3, 3);
            this.backupStatsPanel1.Name = "backupStatsPanel1";
            this.backupStatsPanel1.panelColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(244)))), ((int)(((byte)(251)))));
            this.backupStatsPanel1.Size = new System.Drawing.Size(564, 152);
            this.backupStatsPanel1.TabIndex = 19;
            // 
            // BackupHomePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.captionLabel);
            this.Controls.Add(this.backupStatsPanel1);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.tickPicBox);
            this.Controls.Add(this.titleLabel);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(116)))), ((int)(((byte)(116)))), ((int)(((byte)(116)))));
            this.MaximumSize = new System.Drawing.Size(590, 247);
            this.MinimumSize = new System.Drawing.Size(590, 247);
            this.Name = "BackupHomePanel";
            this.Padding = new System.Windows.Forms.Padding(10, 0, 10, 10);
            this.Size = new System.Drawing.Size(590, 247);
            this.ResumeLayout(false);

        }
    }
}
