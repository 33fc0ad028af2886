using System;
using System.Windows.Forms;

namespace RalraRex.Panels
{
    public class BackupStatsPanel : RalraRex.Controls.SkinV2.Panel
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
            components = new System.ComponentModel.Container();
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle1 = new RalraRex.Controls.SkinV2.ButtonStyle();
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle2 = new RalraRex.Controls.SkinV2.ButtonStyle();
            this.tableLayoutPanel1 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.fastDrawPictureBox5 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastDrawPictureBox4 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastDrawPictureBox3 = new RalraRex.Controls.FastDrawPictureBox();
            this.fastDrawPictureBox2 = new RalraRex.Controls.FastDrawPictureBox();
            this.nextBackupLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel9 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.scheduleTypeLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel7 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.fileCountLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel5 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.spaceUsedLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel3 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.shadowLabel2 = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.spaceRemainingLabel = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.fastDrawPictureBox1 = new RalraRex.Controls.FastDrawPictureBox();
            this.tableLayoutPanel2 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.navDivider1 = new RalraRex.Controls.SkinV2.NavDivider();
            this.tableLayoutPanel3 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.controlPanelButton = new RalraRex.Controls.SkinV2.Button();
            this.startBackupButton = new RalraRex.Controls.SkinV2.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.fastDrawPictureBox5, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.fastDrawPictureBox4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.fastDrawPictureBox3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.fastDrawPictureBox2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.nextBackupLabel, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.shadowLabel9, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.scheduleTypeLabel, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.shadowLabel7, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.fileCountLabel, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.shadowLabel5, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.spaceUsedLabel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.shadowLabel3, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.shadowLabel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.spaceRemainingLabel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.fastDrawPictureBox1, 0, 0);
            this.tableLayoutPanel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 13.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.tableLayoutPanel1.Location = new System.Drawing.Point(8, 4);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(265, 125);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // fastDrawPictureBox5
            // 
            this.fastDrawPictureBox5.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox5.BackgroundImage = global::RalraRex.Properties.Resources.nextBackupIcon;
            this.fastDrawPictureBox5.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox5.Location = new System.Drawing.Point(3, 104);
            this.fastDrawPictureBox5.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.fastDrawPictureBox5.Name = "fastDrawPictureBox5";
            this.fastDrawPictureBox5.Size = new System.Drawing.Size(18, 18);
            this.fastDrawPictureBox5.TabIndex = 14;
            // 
            // fastDrawPictureBox4
            // 
            this.fastDrawPictureBox4.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox4.BackgroundImage = global::RalraRex.Properties.Resources.calendarIcon;
            this.fastDrawPictureBox4.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox4.Location = new System.Drawing.Point(3, 79);
            this.fastDrawPictureBox4.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.fastDrawPictureBox4.Name = "fastDrawPictureBox4";
            this.fastDrawPictureBox4.Size = new System.Drawing.Size(18, 18);
            this.fastDrawPictureBox4.TabIndex = 13;
            // 
            // fastDrawPictureBox3
            // 
            this.fastDrawPictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox3.BackgroundImage = global::RalraRex.Properties.Resources.filesIcon;
            this.fastDrawPictureBox3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox3.Location = new System.Drawing.Point(3, 54);
            this.fastDrawPictureBox3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.fastDrawPictureBox3.Name = "fastDrawPictureBox3";
            this.fastDrawPictureBox3.Size = new System.Drawing.Size(18, 18);
            this.fastDrawPictureBox3.TabIndex = 12;
            // 
            // fastDrawPictureBox2
            // 
            this.fastDrawPictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox2.BackgroundImage = global::RalraRex.Properties.Resources.spaceUsedIcon;
            this.fastDrawPictureBox2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox2.Location = new System.Drawing.Point(3, 29);
            this.fastDrawPictureBox2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.fastDrawPictureBox2.Name = "fastDrawPictureBox2";
            this.fastDrawPictureBox2.Size = new System.Drawing.Size(18, 18);
            this.fastDrawPictureBox2.TabIndex = 11;
            // 
            // nextBackupLabel
            // 
            this.nextBackupLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.nextBackupLabel.antiAlias = false;
            this.nextBackupLabel.autoSize = true;
            this.nextBackupLabel.BackColor = System.Drawing.Color.Transparent;
            this.nextBackupLabel.drawShadow = true;
            this.nextBackupLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.nextBackupLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.nextBackupLabel.Location = new System.Drawing.Point(165, 103);
            this.nextBackupLabel.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.nextBackupLabel.Name = "nextBackupLabel";
            this.nextBackupLabel.Size = new System.Drawing.Size(21, 18);
            this.nextBackupLabel.TabIndex = 9;
            this.nextBackupLabel.text = "...";
            this.nextBackupLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.nextBackupLabel.useGradient = false;
            this.nextBackupLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.openScheduleSettings_MouseClickHandler);
            // 
            // shadowLabel9
            // 
            this.shadowLabel9.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.shadowLabel9.antiAlias = true;
            this.shadowLabel9.autoSize = true;
            this.shadowLabel9.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel9.drawShadow = true;
            this.shadowLabel9.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel9.ForeColor = System.Drawing.Color.Black;
            this.shadowLabel9.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel9.Location = new System.Drawing.Point(28, 103);
            this.shadowLabel9.Margin = new System.Windows.Forms.Padding(4, 3, 3, 3);
            this.shadowLabel9.Name = "shadowLabel9";
            this.shadowLabel9.Size = new System.Drawing.Size(92, 18);
            this.shadowLabel9.TabIndex = 8;
            this.shadowLabel9.text = "Next Backup:";
            this.shadowLabel9.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.shadowLabel9.useGradient = false;
            this.shadowLabel9.MouseClick += new System.Windows.Forms.MouseEventHandler(this.openScheduleSettings_MouseClickHandler);
            // 
            // scheduleTypeLabel
            // 
            this.scheduleTypeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.scheduleTypeLabel.antiAlias = false;
            this.scheduleTypeLabel.autoSize = true;
            this.scheduleTypeLabel.BackColor = System.Drawing.Color.Transparent;
            this.scheduleTypeLabel.drawShadow = true;
            this.scheduleTypeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.scheduleTypeLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.scheduleTypeLabel.Location = new System.Drawing.Point(165, 78);
            this.scheduleTypeLabel.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.scheduleTypeLabel.Name = "scheduleTypeLabel";
            this.scheduleTypeLabel.Size = new System.Drawing.Size(40, 18);
            this.scheduleTypeLabel.TabIndex = 7;
            this.scheduleTypeLabel.text = "Daily";
            this.scheduleTypeLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.scheduleTypeLabel.useGradient = false;
            this.scheduleTypeLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.openScheduleSettings_MouseClickHandler);
            // 
            // shadowLabel7
            // 
            this.shadowLabel7.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.shadowLabel7.antiAlias = true;
            this.shadowLabel7.autoSize = true;
            this.shadowLabel7.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel7.drawShadow = true;
            this.shadowLabel7.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel7.ForeColor = System.Drawing.Color.Black;
            this.shadowLabel7.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel7.Location = new System.Drawing.Point(28, 78);
            this.shadowLabel7.Margin = new System.Windows.Forms.Padding(4, 3, 3, 3);
            this.shadowLabel7.Name = "shadowLabel7";
            this.shadowLabel7.Size = new System.Drawing.Size(122, 18);
            this.shadowLabel7.TabIndex = 6;
            this.shadowLabel7.text = "Backup Schedule:";
            this.shadowLabel7.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.shadowLabel7.useGradient = false;
            this.shadowLabel7.MouseClick += new System.Windows.Forms.MouseEventHandler(this.openScheduleSettings_MouseClickHandler);
            // 
            // fileCountLabel
            // 
            this.fileCountLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.fileCountLabel.antiAlias = false;
            this.fileCountLabel.autoSize = true;
            this.fileCountLabel.BackColor = System.Drawing.Color.Transparent;
            this.fileCountLabel.drawShadow = true;
            this.fileCountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.fileCountLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.fileCountLabel.Location = new System.Drawing.Point(165, 53);
            this.fileCountLabel.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.fileCountLabel.Name = "fileCountLabel";
            this.fileCountLabel.Size = new System.Drawing.Size(17, 18);
            this.fileCountLabel.TabIndex = 5;
            this.fileCountLabel.text = "0";
            this.fileCountLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.fileCountLabel.useGradient = false;
            // 
            // shadowLabel5
            // 
            this.shadowLabel5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.shadowLabel5.antiAlias = true;
            this.shadowLabel5.autoSize = true;
            this.shadowLabel5.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel5.drawShadow = true;
            this.shadowLabel5.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel5.ForeColor = System.Drawing.Color.Black;
            this.shadowLabel5.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel5.Location = new System.Drawing.Point(28, 53);
            this.shadowLabel5.Margin = new System.Windows.Forms.Padding(4, 3, 3, 3);
            this.shadowLabel5.Name = "shadowLabel5";
            this.shadowLabel5.Size = new System.Drawing.Size(115, 18);
            this.shadowLabel5.TabIndex = 4;
            this.shadowLabel5.text = "Backed Up Files:";
            this.shadowLabel5.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.shadowLabel5.useGradient = false;
            // 
            // spaceUsedLabel
            // 
            this.spaceUsedLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.spaceUsedLabel.antiAlias = false;
            this.spaceUsedLabel.autoSize = true;
            this.spaceUsedLabel.BackColor = System.Drawing.Color.Transparent;
            this.spaceUsedLabel.drawShadow = true;
            this.spaceUsedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.spaceUsedLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.spaceUsedLabel.Location = new System.Drawing.Point(165, 28);
            this.spaceUsedLabel.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.spaceUsedLabel.Name = "spaceUsedLabel";
            this.spaceUsedLabel.Size = new System.Drawing.Size(54, 18);
            this.spaceUsedLabel.TabIndex = 3;
            this.spaceUsedLabel.text = "0 Bytes";
            this.spaceUsedLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.spaceUsedLabel.useGradient = false;
            // 
            // shadowLabel3
            // 
            this.shadowLabel3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.shadowLabel3.antiAlias = true;
            this.shadowLabel3.autoSize = true;
            this.shadowLabel3.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel3.drawShadow = true;
            this.shadowLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel3.ForeColor = System.Drawing.Color.Black;
            this.shadowLabel3.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel3.Location = new System.Drawing.Point(28, 28);
            this.shadowLabel3.Margin = new System.Windows.Forms.Padding(4, 3, 3, 3);
            this.shadowLabel3.Name = "shadowLabel3";
            this.shadowLabel3.Size = new System.Drawing.Size(89, 18);
            this.shadowLabel3.TabIndex = 2;
            this.shadowLabel3.text = "Space Used:";
            this.shadowLabel3.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.shadowLabel3.useGradient = false;
            // 
            // shadowLabel2
            // 
            this.shadowLabel2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.shadowLabel2.antiAlias = true;
            this.shadowLabel2.autoSize = true;
            this.shadowLabel2.BackColor = System.Drawing.Color.Transparent;
            this.shadowLabel2.drawShadow = true;
            this.shadowLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.shadowLabel2.ForeColor = System.Drawing.Color.Black;
            this.shadowLabel2.gradientColor = System.Drawing.SystemColors.ControlText;
            this.shadowLabel2.Location = new System.Drawing.Point(28, 3);
            this.shadowLabel2.Margin = new System.Windows.Forms.Padding(4, 3, 3, 3);
            this.shadowLabel2.Name = "shadowLabel2";
            this.shadowLabel2.Size = new System.Drawing.Size(114, 18);
            this.shadowLabel2.TabIndex = 1;
            this.shadowLabel2.text = "Available Space:";
            this.shadowLabel2.textAlignment = System.Drawing.ContentAlignment.BottomLeft;
            this.shadowLabel2.useGradient = false;
            // 
            // spaceRemainingLabel
            // 
            this.spaceRemainingLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.spaceRemainingLabel.antiAlias = false;
            this.spaceRemainingLabel.autoSize = true;
            this.spaceRemainingLabel.BackColor = System.Drawing.Color.Transparent;
            this.spaceRemainingLabel.drawShadow = true;
            this.spaceRemainingLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.spaceRemainingLabel.gradientColor = System.Drawing.SystemColors.ControlText;
            this.spaceRemainingLabel.Location = new System.Drawing.Point(165, 3);
            this.spaceRemainingLabel.Margin = new System.Windows.Forms.Padding(12, 3, 3, 3);
            this.spaceRemainingLabel.Name = "spaceRemainingLabel";
            this.spaceRemainingLabel.Size = new System.Drawing.Size(78, 18);
            this.spaceRemainingLabel.TabIndex = 0;
            this.spaceRemainingLabel.text = "15 MB Trial";
            this.spaceRemainingLabel.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.spaceRemainingLabel.useGradient = false;
            // 
            // fastDrawPictureBox1
            // 
            this.fastDrawPictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox1.BackgroundImage = global::RalraRex.Properties.Resources.chartIcon;
            this.fastDrawPictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.fastDrawPictureBox1.Location = new System.Drawing.Point(3, 4);
            this.fastDrawPictureBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.fastDrawPictureBox1.Name = "fastDrawPictureBox1";
            this.fastDrawPictureBox1.Size = new System.Drawing.Size(18, 18);
            this.fastDrawPictureBox1.TabIndex = 10;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 232F));
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.navDivider1, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 2, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(7, 8);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(519, 134);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // navDivider1
            // 
            this.navDivider1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.navDivider1.BackColor = System.Drawing.Color.Transparent;
            this.navDivider1.Location = new System.Drawing.Point(279, 3);
            this.navDivider1.Margin = new System.Windows.Forms.Padding(3, 3, 6, 3);
            this.navDivider1.Name = "navDivider1";
            this.navDivider1.Size = new System.Drawing.Size(2, 128);
            this.navDivider1.TabIndex = 4;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.controlPanelButton, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.startBackupButton, 0, 0);
            this.tableLayoutPanel3.Location = new System.Drawing.Point(291, 11);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(224, 111);
            this.tableLayoutPanel3.TabIndex = 3;
            // 
            // controlPanelButton
            // 
            this.controlPanelButton.BackColor = System.Drawing.Color.Transparent;
            this.controlPanelButton.buttonStyle = buttonStyle1;
            this.controlPanelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.controlPanelButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(78)))), ((int)(((byte)(79)))), ((int)(((byte)(80)))));
            this.controlPanelButton.hoverIcon = null;
            this.controlPanelButton.icon = global::RalraRex.Properties.Resources.gaugeIcon;
            this.controlPanelButton.iconLeftPadding = 14;
            this.controlPanelButton.leftAlignIcon = true;
            this.controlPanelButton.Location = new System.Drawing.Point(3, 65);
            this.controlPanelButton.Name = "controlPanelButton";
            this.controlPanelButton.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.Unknown;
            this.controlPanelButton.radius = 7F;
            this.controlPanelButton.showBackground = true;
            this.controlPanelButton.showIconSeperator = true;
            this.controlPanelButton.Size = new System.Drawing.Size(218, 43);
            this.controlPanelButton.TabIndex = 1;
            this.controlPanelButton.text = "Control Panel";
            this.controlPanelButton.textAlignment = System.Drawing.StringAlignment.Center;
            this.controlPanelButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.controlPanelButton_MouseClick);
            // 
            // startBackupButton
            // 
            this.startBackupButton.BackColor = System.Drawing.Color.Transparent;
            this.startBackupButton.buttonStyle = buttonStyle2;
            this.startBackupButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.startBackupButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(78)))), ((int)(((byte)(79)))), ((int)(((byte)(80)))));
            this.startBackupButton.hoverIcon = null;
            this.startBackupButton.icon = global::RalraRex.Properties.Resources.greenUpArrow;
            this.startBackupButton.iconLeftPadding = 16;
            this.startBackupButton.leftAlignIcon = true;
            this.startBackupButton.Location = new System.Drawing.Point(3, 3);
            this.startBackupButton.Margin = new System.Windows.Forms.Padding(3, 3, 3, 16);
            this.startBackupButton.Name = "startBackupButton";
            this.startBackupButton.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.Unknown;
            this.startBackupButton.radius = 7F;
            this.startBackupButton.showBackground = true;
            this.startBackupButton.showIconSeperator = true;
            this.startBackupButton.Size = new System.Drawing.Size(218, 43);
            this.startBackupButton.TabIndex = 0;
            this.startBackupButton.text = "Start Backup";
            this.startBackupButton.textAlignment = System.Drawing.StringAlignment.Center;
            this.startBackupButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.startBackupButton_MouseClick);
            // 
            // BackupStatsPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tableLayoutPanel2);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(116)))), ((int)(((byte)(116)))), ((int)(((byte)(116)))));
            this.Name = "BackupStatsPanel";
            this.Size = new System.Drawing.Size(536, 150);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        RalraRex.InterApp.Remoting.ClientServer.SingleCommanderClient commander;

        private RalraRex.Controls.SkinV2.Button startBackupButton;
        private RalraRex.Controls.SkinV2.FastTableLayoutPanel tableLayoutPanel1;
        private RalraRex.Controls.SkinV2.ShadowLabel nextBackupLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel9;
        private RalraRex.Controls.SkinV2.ShadowLabel scheduleTypeLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel7;
        private RalraRex.Controls.SkinV2.ShadowLabel fileCountLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel5;
        private RalraRex.Controls.SkinV2.ShadowLabel spaceUsedLabel;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel3;
        private RalraRex.Controls.SkinV2.ShadowLabel shadowLabel2;
        private RalraRex.Controls.SkinV2.ShadowLabel spaceRemainingLabel;
        private RalraRex.Controls.SkinV2.FastTableLayoutPanel tableLayoutPanel2;
        private RalraRex.Controls.SkinV2.FastTableLayoutPanel tableLayoutPanel3;
        private RalraRex.Controls.SkinV2.NavDivider navDivider1;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox1;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox5;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox4;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox3;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox2;
        private RalraRex.Controls.SkinV2.Button controlPanelButton;

        public BackupStatsPanel()
        {
            InitializeComponent();

            commander = new RalraRex.InterApp.Remoting.ClientServer.SingleCommanderClient();

            startBackupButton.buttonStyle = Brands.Brand.appButtonStyle;
            controlPanelButton.buttonStyle = Brands.Brand.appButtonStyle;
        }

        private void startBackupButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                bool result = Popups.PopupHelper.runManualBackupStartedPopups();

                if (result)
                {
                    InterApp.ServiceStarter.startService(true);
                    Utilities.Logger.logMessage("App initiated backup start", Utilities.Logger.LogFile.Manual);
                    commander.runCommandAsync(InterApp.Remoting.ClientServer.SafeClientCommands.COMMAND.Start);
                }
                else
                {
                    Utilities.Logger.logMessage("App initiated backup start, abort due to space restriction", Utilities.Logger.LogFile.Manual);
                }
            }
        }

        public void updateStatsAsync()
        {
            try
            {
                System.Threading.ThreadPool.QueueUserWorkItem(updateStats);
            }
            catch (Exception) { }
        }

        void updateStats(object o)
        {
            try
            {
                string spaceUsedLabelText = "";
                string spaceRemainingLabelText = "";
                string fileCountLabelText = "";
                string scheduleTypeLabelText = "";

                ResourceLimits.BackupQuickStat quickStat = new ResourceLimits.BackupQuickStat(0, 0);

                if (Settings.isTrial)
                {
                    quickStat = ResourceLimits.ResourceLimits.getBackupStats();
                }
                else
                {
                    spaceUsedLabelText = Utilities.Converters.autoConvertBytes(Settings.cachedSettings.BackupSpaceUsed);
                }

                if (Settings.cachedSettings.UnlimitedPlan)
                {
                    spaceRemainingLabelText = "Unlimited";
                }
                else
                {
                    long usedSize = Settings.cachedSettings.BackupSpaceUsed;

                    if (quickStat.totalSize > usedSize)
                    {
                        usedSize = quickStat.totalSize;
                    }

                    long spaceRemaining = Settings.cachedSettings.ResourceLimitAsBytes - usedSize;

                    if (spaceRemaining < 0) { spaceRemaining = 0; }

                    if (Settings.isTrial)
                    {
                        spaceRemainingLabelText = Utilities.Converters.autoConvertBytes(spaceRemaining) + " Trial";
                        spaceUsedLabelText = Utilities.Converters.autoConvertBytes(usedSize);
                    }
                    else
                    {
                        spaceRemainingLabelText = Utilities.Converters.autoConvertBytes(spaceRemaining);
                    }
                }

                if (Settings.isTrial)
                {
                    long fileCount = Settings.cachedSettings.BackupFileCount;

                    if (fileCount < quickStat.fileCount)
                    {
                        fileCount = quickStat.fileCount;
                    }

                    fileCountLabelText = string.Format("{0:N0}", fileCount);
                }
                else
                {
                    fileCountLabelText = string.Format("{0:N0}", Settings.cachedSettings.BackupFileCount);
                }

                scheduleTypeLabelText = StackCommon.ucWords(Settings.cachedSettings.ScheduleType);

                string nextBackup = DateTime.Now.ToShortDateString();

                DateTime lastBackupTime = Settings.cachedSettings.LastBackupTime;

                DateTime storedLastBackupTime;
                if (DateTime.TryParse(Settings.GetSetting(Settings.SettingKey.LastBackup).value, out storedLastBackupTime))
                {
                    lastBackupTime = storedLastBackupTime;
                }

                DateTime nextBackupTime = lastBackupTime;
                switch (Settings.cachedSettings.ScheduleType.ToLower())
                {
                    case "daily":
                        nextBackupTime = nextBackupTime.AddDays(1);

                        nextBackupTime = new DateTime(nextBackupTime.Year, nextBackupTime.Month, nextBackupTime.Day, Settings.cachedSettings.BackupStartTime.Hours, Settings.cachedSettings.BackupStartTime.Minutes, Settings.cachedSettings.BackupStartTime.Seconds);

                        if ((DateTime.Now - nextBackupTime).TotalDays > 1)
                        {
                            //its been forever
                            nextBackupTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, nextBackupTime.Hour, nextBackupTime.Minute, nextBackupTime.Second);

                            if (nextBackupTime < DateTime.Now)
                            {
                                nextBackupTime = nextBackupTime.AddDays(1);
                            }
                        }

                        nextBackup = nextBackupTime.ToShortDateString() + " " + nextBackupTime.ToShortTimeString();
                        break;
                    case "hourly":
                        nextBackupTime = nextBackupTime.AddHours(1);
                        nextBackup = nextBackupTime.ToShortDateString() + " " + nextBackupTime.ToShortTimeString();
                        break;
                    case "advanced":
                        nextBackupTime = Scheduling.AdvancedBackupScheduling.nextBackupDue(DateTime.Now, Settings.GetSetting(Settings.SettingKey.IntervalScheduleInterval).value, Settings.GetSetting(Settings.SettingKey.AdvancedSchedule).value, false);

                        if (nextBackupTime.Year == 9999)
                        {
                            nextBackup = "Not Scheduled";
                        }
                        else
                        {
                            nextBackup = nextBackupTime.ToShortDateString() + " " + nextBackupTime.ToShortTimeString();
                        }
                        break;
                    case "manual":
                        nextBackup = "Manual";
                        break;
                }

                this.Invoke(new MethodInvoker(() =>
                {
                    nextBackupLabel.text = nextBackup;
                    spaceUsedLabel.text = spaceUsedLabelText;
                    fileCountLabel.text = fileCountLabelText;
                    scheduleTypeLabel.text = scheduleTypeLabelText;
                    spaceRemainingLabel.text = spaceRemainingLabelText;
                })
                );
            }
            catch (Exception) { }
        }

        private void controlPanelButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                Website.LaunchWebsite(Brands.Brand.partnerId, "controlpanel");
            }
        }

        private void openScheduleSettings_MouseClickHandler(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                SingleInstanceSettings.showSettingsDialog(1);
            }
        }
    }
}
