namespace RalraRex
{
    using global::RalraRex.Controls;
    using global::RalraRex.Controls.SkinV2;
    using global::RalraRex.Controls.SkinV2.Extended;
    partial class Navigation: FastDrawPictureBox
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;
        private FastFlowLayoutPanel flowLayoutPanel1;
        private NavButton dragDropButton;
        private NavButton filesButton;
        private NavButton restoreButton;
        private NavButton syncButton;
        private NavButton settingsButton;
        private NavButton helpButton;
        public NavButton backupButton;
        private NavDivider navDivider1;
        private NavDivider dragDropSeperator;
        private NavDivider navDivider3;
        private NavDivider navDivider4;
        private NavDivider navDivider5;
        private NavDivider navDivider6;
        private FastDrawPictureBox navLocator; 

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
            this.components = new global::System.ComponentModel.Container();
            this.flowLayoutPanel1 = new RalraRex.Controls.SkinV2.Extended.FastFlowLayoutPanel(this.components);
            this.backupButton = new RalraRex.Controls.SkinV2.NavButton();
            this.navDivider1 = new RalraRex.Controls.SkinV2.NavDivider();
            this.dragDropButton = new RalraRex.Controls.SkinV2.NavButton();
            this.dragDropSeperator = new RalraRex.Controls.SkinV2.NavDivider();
            this.filesButton = new RalraRex.Controls.SkinV2.NavButton();
            this.navDivider3 = new RalraRex.Controls.SkinV2.NavDivider();
            this.restoreButton = new RalraRex.Controls.SkinV2.NavButton();
            this.navDivider4 = new RalraRex.Controls.SkinV2.NavDivider();
            this.syncButton = new RalraRex.Controls.SkinV2.NavButton();
            this.navDivider5 = new RalraRex.Controls.SkinV2.NavDivider();
            this.settingsButton = new RalraRex.Controls.SkinV2.NavButton();
            this.navDivider6 = new RalraRex.Controls.SkinV2.NavDivider();
            this.helpButton = new RalraRex.Controls.SkinV2.NavButton();
            this.navLocator = new RalraRex.Controls.FastDrawPictureBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = global::System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.backupButton);
            this.flowLayoutPanel1.Controls.Add(this.navDivider1);
            this.flowLayoutPanel1.Controls.Add(this.dragDropButton);
            this.flowLayoutPanel1.Controls.Add(this.dragDropSeperator);
            this.flowLayoutPanel1.Controls.Add(this.filesButton);
            this.flowLayoutPanel1.Controls.Add(this.navDivider3);
            this.flowLayoutPanel1.Controls.Add(this.restoreButton);
            this.flowLayoutPanel1.Controls.Add(this.navDivider4);
            this.flowLayoutPanel1.Controls.Add(this.syncButton);
            this.flowLayoutPanel1.Controls.Add(this.navDivider5);
            this.flowLayoutPanel1.Controls.Add(this.settingsButton);
            this.flowLayoutPanel1.Controls.Add(this.navDivider6);
            this.flowLayoutPanel1.Controls.Add(this.helpButton);
            this.flowLayoutPanel1.Location = new global::System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new global::System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new global::System.Drawing.Size(490, 74);
            this.flowLayoutPanel1.TabIndex = 13;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // backupButton
            // 
            this.backupButton.BackColor = global::System.Drawing.Color.Transparent;
            this.backupButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.backupButton.buttonImage = global::RalraRex.Properties.Resources.homeButton;
            this.backupButton.Location = new global::System.Drawing.Point(3, 3);
            this.backupButton.Name = "backupButton";
            this.backupButton.Size = new global::System.Drawing.Size(49, 66);
            this.backupButton.TabIndex = 1;
            this.backupButton.text = "Backup";
            this.backupButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.backupButton_MouseClick);
            // 
            // navDivider1
            // 
            this.navDivider1.BackColor = global::System.Drawing.Color.Transparent;
            this.navDivider1.Location = new global::System.Drawing.Point(58, 3);
            this.navDivider1.Name = "navDivider1";
            this.navDivider1.Size = new global::System.Drawing.Size(2, 68);
            this.navDivider1.TabIndex = 8;
            // 
            // dragDropButton
            // 
            this.dragDropButton.BackColor = global::System.Drawing.Color.Transparent;
            this.dragDropButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.dragDropButton.buttonImage = global::RalraRex.Properties.Resources.dragDropButton;
            this.dragDropButton.Location = new global::System.Drawing.Point(66, 3);
            this.dragDropButton.Name = "dragDropButton";
            this.dragDropButton.Size = new global::System.Drawing.Size(74, 66);
            this.dragDropButton.TabIndex = 2;
            this.dragDropButton.text = "Drag & Drop";
            this.dragDropButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dragDropButton_MouseClick);
            // 
            // dragDropSeperator
            // 
            this.dragDropSeperator.BackColor = global::System.Drawing.Color.Transparent;
            this.dragDropSeperator.Location = new global::System.Drawing.Point(146, 3);
            this.dragDropSeperator.Name = "dragDropSeperator";
            this.dragDropSeperator.Size = new global::System.Drawing.Size(2, 68);
            this.dragDropSeperator.TabIndex = 9;
            // 
            // filesButton
            // 
            this.filesButton.BackColor = global::System.Drawing.Color.Transparent;
            this.filesButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.filesButton.buttonImage = global::RalraRex.Properties.Resources.myFilesButton;
            this.filesButton.Location = new global::System.Drawing.Point(154, 3);
            this.filesButton.Name = "filesButton";
            this.filesButton.Size = new global::System.Drawing.Size(53, 66);
            this.filesButton.TabIndex = 3;
            this.filesButton.text = "My Files";
            this.filesButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.filesButton_MouseClick);
            // 
            // navDivider3
            // 
            this.navDivider3.BackColor = global::System.Drawing.Color.Transparent;
            this.navDivider3.Location = new global::System.Drawing.Point(213, 3);
            this.navDivider3.Name = "navDivider3";
            this.navDivider3.Size = new global::System.Drawing.Size(2, 68);
            this.navDivider3.TabIndex = 10;
            // 
            // restoreButton
            // 
            this.restoreButton.BackColor = global::System.Drawing.Color.Transparent;
            this.restoreButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.restoreButton.buttonImage = global::RalraRex.Properties.Resources.restoreButton;
            this.restoreButton.Location = new global::System.Drawing.Point(221, 3);
            this.restoreButton.Name = "restoreButton";
            this.restoreButton.Size = new global::System.Drawing.Size(51, 66);
            this.restoreButton.TabIndex = 4;
            this.restoreButton.text = "Restore";
            this.restoreButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.restoreButton_MouseClick);
            // 
            // navDivider4
            // 
            this.navDivider4.BackColor = global::System.Drawing.Color.Transparent;
            this.navDivider4.Location = new global::System.Drawing.Point(278, 3);
            this.navDivider4.Name = "navDivider4";
            this.navDivider4.Size = new global::System.Drawing.Size(2, 68);
            this.navDivider4.TabIndex = 11;
            // 
            // syncButton
            // 
            this.syncButton.BackColor = global::System.Drawing.Color.Transparent;
            this.syncButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.syncButton.buttonImage = global::RalraRex.Properties.Resources.syncFolderButton;
            this.syncButton.Location = new global::System.Drawing.Point(286, 3);
            this.syncButton.Name = "syncButton";
            this.syncButton.Size = new global::System.Drawing.Size(72, 66);
            this.syncButton.TabIndex = 5;
            this.syncButton.text = "Sync Folder";
            this.syncButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.syncButton_MouseClick);
            // 
            // navDivider5
            // 
            this.navDivider5.BackColor = global::System.Drawing.Color.Transparent;
            this.navDivider5.Location = new global::System.Drawing.Point(364, 3);
            this.navDivider5.Name = "navDivider5";
            this.navDivider5.Size = new global::System.Drawing.Size(2, 68);
            this.navDivider5.TabIndex = 12;
            // 
            // settingsButton
            // 
            this.settingsButton.BackColor = global::System.Drawing.Color.Transparent;
            this.settingsButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.settingsButton.buttonImage = global::RalraRex.Properties.Resources.settingsButton;
            this.settingsButton.Location = new global::System.Drawing.Point(372, 3);
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.Size = new global::System.Drawing.Size(52, 66);
            this.settingsButton.TabIndex = 6;
            this.settingsButton.text = "Settings";
            this.settingsButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.settingsButton_MouseClick);
            // 
            // navDivider6
            // 
            this.navDivider6.BackColor = global::System.Drawing.Color.Transparent;
            this.navDivider6.Location = new global::System.Drawing.Point(430, 3);
            this.navDivider6.Name = "navDivider6";
            this.navDivider6.Size = new global::System.Drawing.Size(2, 68);
            this.navDivider6.TabIndex = 13;
            // 
            // helpButton
            // 
            this.helpButton.BackColor = global::System.Drawing.Color.Transparent;
            this.helpButton.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.Center;
            this.helpButton.buttonImage = global::RalraRex.Properties.Resources.helpButton;
            this.helpButton.Location = new global::System.Drawing.Point(438, 3);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new global::System.Drawing.Size(49, 66);
            this.helpButton.TabIndex = 7;
            this.helpButton.text = "Help";
            this.helpButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.helpButton_MouseClick);
            // 
            // navLocator
            // 
            this.navLocator.Anchor = global::System.Windows.Forms.AnchorStyles.Bottom;
            this.navLocator.BackColor = global::System.Drawing.Color.Transparent;
            this.navLocator.BackgroundImage = global::RalraRex.Properties.Resources.navLocator;
            this.navLocator.Location = new global::System.Drawing.Point(179, 66);
            this.navLocator.Name = "navLocator";
            this.navLocator.Size = new global::System.Drawing.Size(15, 8);
            this.navLocator.TabIndex = 9;
            this.navLocator.TabStop = false;
            this.navLocator.Visible = false;
            // 
            // Navigation
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = global::System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.navLocator);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Margin = new global::System.Windows.Forms.Padding(0);
            this.Name = "Navigation";
            this.Size = new global::System.Drawing.Size(642, 74);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
