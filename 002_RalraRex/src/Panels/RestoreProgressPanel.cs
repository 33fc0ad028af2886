/*
 * Shows restore progress on a skinned panel: an overall bar and percentage with processed and
 * pending counts, and a per-file bar with the current file name. The constructor calls
 * InitializeComponent once to create and place the labels and bars. After that, updateProgress
 * copies each RestoreProgress snapshot onto them. When called from another thread, it re-posts
 * itself to the UI thread. Any exception during an update is swallowed, so the previous values
 * stay on screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RalraRex.Controls.SkinV2;

namespace RalraRex.Panels {
    public class RestoreProgressPanel: RalraRex.Controls.SkinV2.Panel
    {
        private System.ComponentModel.IContainer components = null;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel2;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel3;
        private RalraRex.Controls.SkinV2.ShadowLabel currentActionLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel filePercent;
        private RalraRex.Controls.SkinV2.ShadowLabel totalPercent;
        private RalraRex.Controls.SkinV2.ShadowLabel currentFileLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel titleLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel pendingLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel processedLabel;
        private RalraRex.Controls.SkinV2.ProgressBar fileProgressBar;
        private RalraRex.Controls.SkinV2.ProgressBar totalProgressBar;

        protected override void Dispose(bool disposing) {
            if (disposing && components!=null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.shadowLabel2 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel3 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.currentActionLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.filePercent = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.totalPercent = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.currentFileLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.titleLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.pendingLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.processedLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.fileProgressBar = new RalraRex.Controls.SkinV2.ProgressBar();
            this.totalProgressBar = new RalraRex.Controls.SkinV2.ProgressBar();
            this.SuspendLayout();
            // 
            // shadowLabel2
            // 
            this.shadowLabel2.antiAlias = false;
            this.shadowLabel2.autoSize = false;
            this.shadowLabel2.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel2.drawShadow = true;
            this.shadowLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel2.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel2.Location = new System.Drawing.Point(18, 77);
            this.shadowLabel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.shadowLabel2.Name = "shadowLabel2";
            this.shadowLabel2.Size = new System.Drawing.Size(54, 13);
            this.shadowLabel2.TabIndex = 28;
            this.shadowLabel2.TabStop = false;
            this.shadowLabel2.text = "Pending:";
            this.shadowLabel2.textAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.shadowLabel2.useGradient = false;
            // 
            // shadowLabel3
            // 
            this.shadowLabel3.antiAlias = false;
            this.shadowLabel3.autoSize = false;
            this.shadowLabel3.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel3.drawShadow = true;
            this.shadowLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel3.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel3.Location = new System.Drawing.Point(18, 59);
            this.shadowLabel3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.shadowLabel3.Name = "shadowLabel3";
            this.shadowLabel3.Size = new System.Drawing.Size(66, 13);
            this.shadowLabel3.TabIndex = 27;
            this.shadowLabel3.TabStop = false;
            this.shadowLabel3.text = "Processed:";
            this.shadowLabel3.textAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.shadowLabel3.useGradient = false;
            // 
            // currentActionLabel
            // 
            this.currentActionLabel.antiAlias = true;
            this.currentActionLabel.autoSize = false;
            this.currentActionLabel.BackColor = System.Drawing.Color.Transparent;
            this.currentActionLabel.drawShadow = true;
            this.currentActionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.currentActionLabel.ForeColor = System.Drawing.Color.Black;
            this.currentActionLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.currentActionLabel.Location = new System.Drawing.Point(18, 105);
            this.currentActionLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.currentActionLabel.Name = "currentActionLabel";
            this.currentActionLabel.Size = new System.Drawing.Size(430, 20);
            this.currentActionLabel.TabIndex = 26;
            this.currentActionLabel.TabStop = false;
            this.currentActionLabel.text = "File Progress";
            this.currentActionLabel.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.currentActionLabel.useGradient = false;
            // 
            // filePercent
            // 
            this.filePercent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filePercent.antiAlias = false;
            this.filePercent.autoSize = false;
            this.filePercent.BackColor = System.Drawing.Color.Transparent;
            this.filePercent.drawShadow = true;
            this.filePercent.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.filePercent.gradientColor = System.Drawing.SystemColors.ControlText;
            this.filePercent.Location = new System.Drawing.Point(456, 107);
            this.filePercent.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.filePercent.Name = "filePercent";
            this.filePercent.Size = new System.Drawing.Size(90, 17);
            this.filePercent.TabIndex = 25;
            this.filePercent.TabStop = false;
            this.filePercent.text = "0.00%";
            this.filePercent.textAlignment = System.Drawing.ContentAlignment.BottomRight;
            this.filePercent.useGradient = false;
            // 
            // totalPercent
            // 
            this.totalPercent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.totalPercent.antiAlias = false;
            this.totalPercent.autoSize = false;
            this.totalPercent.BackColor = System.Drawing.Color.Transparent;
            this.totalPercent.drawShadow = true;
            this.totalPercent.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.totalPercent.gradientColor = System.Drawing.SystemColors.ControlText;
            this.totalPercent.Location = new System.Drawing.Point(402, 14);
            this.totalPercent.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.totalPercent.Name = "totalPercent";
            this.totalPercent.Size = new System.Drawing.Size(144, 17);
            this.totalPercent.TabIndex = 24;
            this.totalPercent.TabStop = false;
            this.totalPercent.text = "0.00%";
            this.totalPercent.textAlignment = System.Drawing.ContentAlignment.BottomRight;
            this.totalPercent.useGradient = false;
            // 
            // currentFileLabel
            // 
            this.currentFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.currentFileLabel.antiAlias = false;
            this.currentFileLabel.autoSize = false;
            this.currentFileLabel.BackColor = System.Drawing.Color.Transparent;
            this.currentFileLabel.drawShadow = true;
            this.currentFileLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.currentFileLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.currentFileLabel.Location = new System.Drawing.Point(18, 154);
            this.currentFileLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.currentFileLabel.Name = "currentFileLabel";
            this.currentFileLabel.Size = new System.Drawing.Size(523, 15);
            this.currentFileLabel.TabIndex = 23;
            this.currentFileLabel.TabStop = false;
            this.currentFileLabel.text = "Starting...";
            this.currentFileLabel.textAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.currentFileLabel.useGradient = false;
            // 
            // titleLabel
            // 
            this.titleLabel.antiAlias = true;
            this.titleLabel.autoSize = false;
            this.titleLabel.BackColor = System.Drawing.Color.Transparent;
            this.titleLabel.drawShadow = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.titleLabel.ForeColor = System.Drawing.Color.Black;
            this.titleLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.titleLabel.Location = new System.Drawing.Point(18, 11);
            this.titleLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(430, 21);
            this.titleLabel.TabIndex = 22;
            this.titleLabel.TabStop = false;
            this.titleLabel.text = "Overall Progress";
            this.titleLabel.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.titleLabel.useGradient = false;
            // 
            // pendingLabel
            // 
            this.pendingLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pendingLabel.antiAlias = false;
            this.pendingLabel.autoSize = false;
            this.pendingLabel.BackColor = System.Drawing.Color.Transparent;
            this.pendingLabel.drawShadow = true;
            this.pendingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.pendingLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.pendingLabel.Location = new System.Drawing.Point(87, 77);
            this.pendingLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pendingLabel.Name = "pendingLabel";
            this.pendingLabel.Size = new System.Drawing.Size(265, 13);
            this.pendingLabel.TabIndex = 21;
            this.pendingLabel.TabStop = false;
            this.pendingLabel.text = "...";
            this.pendingLabel.textAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.pendingLabel.useGradient = false;
            // 
            // processedLabel
            // 
            this.processedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.processedLabel.antiAlias = false;
            this.processedLabel.autoSize = false;
            this.processedLabel.BackColor = System.Drawing.Color.Transparent;
            this.processedLabel.drawShadow = true;
            this.processedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.processedLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.processedLabel.Location = new System.Drawing.Point(87, 59);
            this.processedLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.processedLabel.Name = "processedLabel";
            this.processedLabel.Size = new System.Drawing.Size(265, 13);
            this.processedLabel.TabIndex = 20;
            this.processedLabel.TabStop = false;
            this.processedLabel.text = "...";
            this.processedLabel.textAlignment = System.Drawing.ContentAlignment.TopLeft;
            this.processedLabel.useGradient = false;
            // 
            // fileProgressBar
            // 
            this.fileProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileProgressBar.AnimatePattern = true;
            this.fileProgressBar.AnimateProgress = true;
            this.fileProgressBar.BackColor = System.Drawing.Color.Transparent;
            this.fileProgressBar.colorThemeType = RalraRex.Controls.SkinV2.ProgressBar.ColorThemeType.Light_Blue;
            this.fileProgressBar.Location = new System.Drawing.Point(18, 130);
            this.fileProgressBar.Name = "fileProgressBar";
            this.fileProgressBar.PatternAnimationSpeed = 0.6F;
            this.fileProgressBar.ProgressAnimationSpeed = 2F;
            this.fileProgressBar.Size = new System.Drawing.Size(528, 19);
            this.fileProgressBar.TabIndex = 19;
            this.fileProgressBar.TabStop = false;
            this.fileProgressBar.value = 0F;
            // 
            // totalProgressBar
            // 
            this.totalProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.totalProgressBar.AnimatePattern = true;
            this.totalProgressBar.AnimateProgress = true;
            this.totalProgressBar.BackColor = System.Drawing.Color.Transparent;
            this.totalProgressBar.colorThemeType = RalraRex.Controls.SkinV2.ProgressBar.ColorThemeType.Light_Green;
            this.totalProgressBar.Location = new System.Drawing.Point(18, 37);
            this.totalProgressBar.Name = "totalProgressBar";
            this.totalProgressBar.PatternAnimationSpeed = 0.6F;
            this.totalProgressBar.ProgressAnimationSpeed = 2F;
            this.totalProgressBar.Size = new System.Drawing.Size(528, 19);
            this.totalProgressBar.TabIndex = 18;
            this.totalProgressBar.TabStop = false;
            this.totalProgressBar.value = 0F;
            // 
            // RestoreProgressPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.shadowLabel2);
            this.Controls.Add(this.shadowLabel3);
            this.Controls.Add(this.currentActionLabel);
            this.Controls.Add(this.filePercent);
            this.Controls.Add(this.totalPercent);
            this.Controls.Add(this.currentFileLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.pendingLabel);
            this.Controls.Add(this.processedLabel);
            this.Controls.Add(this.fileProgressBar);
            this.Controls.Add(this.totalProgressBar);
            this.Name = "RestoreProgressPanel";
            this.Size = new System.Drawing.Size(563, 182);
            this.ResumeLayout(false);
        }

        public RestoreProgressPanel() {
            this.InitializeComponent();
        }

        public void updateProgress(RestoreProgress progress) {
            if(this.InvokeRequired) {
                try {
                    MethodInvoker del = delegate { updateProgress(progress); };
                    // BeginInvoke queues the call on the UI thread and returns without waiting, so
                    // the calling worker is never blocked by painting.
                    this.BeginInvoke(del);
                }
                catch(Exception) {
                    // ignored
                }

                return;
            }

            try {
                titleLabel.text = progress.queueingComplete ? "Overall Progress" : "Calculating Progress";

                // Once restoreComplete is set, the file bar is forced full (1f) whatever
                // currentFilePercent says.
                float ppc = progress.restoreComplete ? 1f : progress.currentFilePercent;
                fileProgressBar.value = ppc;
                // The colour follows the same queueingComplete flag as the title, so a final total
                // shows in Green and a still-calculating one in Light_Green.
                totalProgressBar.colorThemeType = progress.queueingComplete ? RalraRex.Controls.SkinV2.ProgressBar.ColorThemeType.Green : RalraRex.Controls.SkinV2.ProgressBar.ColorThemeType.Light_Green;
                totalProgressBar.value = progress.totalPercent;

                // The "00.00%" format multiplies by 100 and pads to two integer digits: 0.05 shows
                // "05.00%", 0.5 shows "50.00%", 1 shows "100.00%".
                filePercent.text = $"{ppc:00.00%}";
                totalPercent.text = $"{progress.totalPercent:00.00%}";
                currentFileLabel.text = progress.currentFileName;

                processedLabel.text = $"{progress.filesComplete} ({Utilities.Converters.autoConvertBytes(progress.realTimeBytesComplete)})";
                // The pending count is derived rather than supplied: 40 totalFiles with 15
                // filesComplete shows 25.
                pendingLabel.text = $"{(progress.totalFiles - progress.filesComplete)} ({Utilities.Converters.autoConvertBytes(progress.realTimeBytesPending)})";
            }
            catch(Exception) {
            }
        }
    }
}
