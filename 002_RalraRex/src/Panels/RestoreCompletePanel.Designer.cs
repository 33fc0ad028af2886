namespace RalraRex.Panels
{
    partial class RestoreCompletePanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle1 = new RalraRex.Controls.SkinV2.ButtonStyle();
            this.shadowLabel1 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.statsLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.fastFlowLayoutPanel1 = new RalraRex.Controls.SkinV2.Extended.FastFlowLayoutPanel(this.components);
            this.fastDrawPictureBox2 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastTableLayoutPanel1 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.okButton = new RalraRex.Controls.SkinV2.Button();
            this.fastDrawPictureBox1 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastFlowLayoutPanel1.SuspendLayout();
            this.fastTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // shadowLabel1
            // 
            this.shadowLabel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.shadowLabel1.antiAlias = true;
            this.shadowLabel1.autoSize = true;
            this.shadowLabel1.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel1.drawShadow = true;
            this.shadowLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 16.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel1.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel1.Location = new System.Drawing.Point(189, 114);
            this.shadowLabel1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.shadowLabel1.Name = "shadowLabel1";
            this.shadowLabel1.Size = new System.Drawing.Size(210, 22);
            this.shadowLabel1.TabIndex = 0;
            this.shadowLabel1.text = "Your Restore is Complete";
            this.shadowLabel1.textAlignment = System.Drawing.ContentAlignment.BottomCenter;
            this.shadowLabel1.useGradient = false;
            // 
            // statsLabel
            // 
            this.statsLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.statsLabel.antiAlias = false;
            this.statsLabel.autoSize = true;
            this.statsLabel.BackColor = System.Drawing.Color.Transparent;
            this.statsLabel.drawShadow = true;
            this.statsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.statsLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.statsLabel.Location = new System.Drawing.Point(18, 0);
            this.statsLabel.Margin = new System.Windows.Forms.Padding(0);
            this.statsLabel.Name = "statsLabel";
            this.statsLabel.Size = new System.Drawing.Size(151, 17);
            this.statsLabel.TabIndex = 2;
            this.statsLabel.text = "Restored 123 files (1 GB)";
            this.statsLabel.textAlignment = System.Drawing.ContentAlignment.TopCenter;
            this.statsLabel.useGradient = false;
            // 
            // fastFlowLayoutPanel1
            // 
            this.fastFlowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.fastFlowLayoutPanel1.AutoSize = true;
            this.fastFlowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.fastFlowLayoutPanel1.Controls.Add(this.fastDrawPictureBox2);
            this.fastFlowLayoutPanel1.Controls.Add(this.statsLabel);
            this.fastFlowLayoutPanel1.Location = new System.Drawing.Point(199, 6);
            this.fastFlowLayoutPanel1.Name = "fastFlowLayoutPanel1";
            this.fastFlowLayoutPanel1.Size = new System.Drawing.Size(169, 17);
            this.fastFlowLayoutPanel1.TabIndex = 3;
            // 
            // fastDrawPictureBox2
            // 
            this.fastDrawPictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox2.BackgroundImage = global::RalraRex.Properties.Resources.filesIcon;
            this.fastDrawPictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.fastDrawPictureBox2.Location = new System.Drawing.Point(0, 0);
            this.fastDrawPictureBox2.Margin = new System.Windows.Forms.Padding(0);
            this.fastDrawPictureBox2.Name = "fastDrawPictureBox2";
            this.fastDrawPictureBox2.Size = new System.Drawing.Size(18, 17);
            this.fastDrawPictureBox2.TabIndex = 0;
            // 
            // fastTableLayoutPanel1
            // 
            this.fastTableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.fastTableLayoutPanel1.ColumnCount = 1;
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.fastTableLayoutPanel1.Controls.Add(this.fastFlowLayoutPanel1, 0, 0);
            this.fastTableLayoutPanel1.Location = new System.Drawing.Point(14, 139);
            this.fastTableLayoutPanel1.Name = "fastTableLayoutPanel1";
            this.fastTableLayoutPanel1.RowCount = 1;
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.fastTableLayoutPanel1.Size = new System.Drawing.Size(567, 29);
            this.fastTableLayoutPanel1.TabIndex = 4;
            // 
            // okButton
            // 
            this.okButton.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.buttonStyle = buttonStyle1;
            this.okButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.okButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(103)))), ((int)(((byte)(121)))));
            this.okButton.hoverIcon = null;
            this.okButton.icon = null;
            this.okButton.iconLeftPadding = 8;
            this.okButton.leftAlignIcon = true;
            this.okButton.Location = new System.Drawing.Point(257, 188);
            this.okButton.Name = "okButton";
            this.okButton.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.Default;
            this.okButton.radius = 3F;
            this.okButton.showBackground = true;
            this.okButton.showIconSeperator = false;
            this.okButton.Size = new System.Drawing.Size(76, 23);
            this.okButton.TabIndex = 5;
            this.okButton.text = "OK";
            this.okButton.textAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fastDrawPictureBox1
            // 
            this.fastDrawPictureBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.fastDrawPictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox1.BackgroundImage = global::RalraRex.Properties.Resources.bigGreenTick;
            this.fastDrawPictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox1.Location = new System.Drawing.Point(257, 38);
            this.fastDrawPictureBox1.Name = "fastDrawPictureBox1";
            this.fastDrawPictureBox1.Size = new System.Drawing.Size(76, 77);
            this.fastDrawPictureBox1.TabIndex = 1;
            // 
            // RestoreCompletePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.fastTableLayoutPanel1);
            this.Controls.Add(this.fastDrawPictureBox1);
            this.Controls.Add(this.shadowLabel1);
            this.Name = "RestoreCompletePanel";
            this.Size = new System.Drawing.Size(589, 244);
            this.fastFlowLayoutPanel1.ResumeLayout(false);
            this.fastTableLayoutPanel1.ResumeLayout(false);
            this.fastTableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel1;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox1;
        private RalraRex.Controls.SkinV2.ShadowLabel statsLabel;
        private RalraRex.Controls.SkinV2.Extended.FastFlowLayoutPanel fastFlowLayoutPanel1;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox2;
        private RalraRex.Controls.SkinV2.FastTableLayoutPanel fastTableLayoutPanel1;
        public RalraRex.Controls.SkinV2.Button okButton;

    }
}
