namespace RalraRex.Popups
{
    partial class TrayPopup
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle3 = new RalraRex.Controls.SkinV2.ButtonStyle();
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle4 = new RalraRex.Controls.SkinV2.ButtonStyle();
            this.fastTableLayoutPanel1 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.h2Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.fastDrawPictureBox1 = new RalraRex.Controls.FastDrawPictureBox();
            this.button = new RalraRex.Controls.SkinV2.Button();
            this.h1Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.closeButton = new RalraRex.Controls.SkinV2.Button();
            this.fastTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // fastTableLayoutPanel1
            // 
            this.fastTableLayoutPanel1.AutoSize = true;
            this.fastTableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.fastTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.ColumnCount = 2;
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 82F));
            this.fastTableLayoutPanel1.Controls.Add(this.h2Label, 0, 0);
            this.fastTableLayoutPanel1.Location = new System.Drawing.Point(16, 39);
            this.fastTableLayoutPanel1.MinimumSize = new System.Drawing.Size(344, 24);
            this.fastTableLayoutPanel1.Name = "fastTableLayoutPanel1";
            this.fastTableLayoutPanel1.RowCount = 1;
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.fastTableLayoutPanel1.Size = new System.Drawing.Size(344, 24);
            this.fastTableLayoutPanel1.TabIndex = 5;
            // 
            // h2Label
            // 
            this.h2Label.antiAlias = true;
            this.h2Label.autoSize = true;
            this.h2Label.BackColor = System.Drawing.Color.Transparent;
            this.h2Label.drawShadow = true;
            this.h2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h2Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(103)))), ((int)(((byte)(103)))), ((int)(((byte)(103)))));
            this.h2Label.gradientColor = System.Drawing.SystemColors.ControlText;
            this.h2Label.Location = new System.Drawing.Point(2, 0);
            this.h2Label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this.h2Label.Name = "h2Label";
            this.h2Label.Size = new System.Drawing.Size(39, 20);
            this.h2Label.TabIndex = 2;
            this.h2Label.TabStop = false;
            this.h2Label.text = "Title";
            this.h2Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h2Label.useGradient = false;
            this.h2Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // fastDrawPictureBox1
            // 
            this.fastDrawPictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.fastDrawPictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.fastDrawPictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.fastDrawPictureBox1.Location = new System.Drawing.Point(288, 32);
            this.fastDrawPictureBox1.Name = "fastDrawPictureBox1";
            this.fastDrawPictureBox1.Size = new System.Drawing.Size(72, 72);
            this.fastDrawPictureBox1.TabIndex = 4;
            this.fastDrawPictureBox1.TabStop = false;
            this.fastDrawPictureBox1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // button
            // 
            this.button.BackColor = System.Drawing.Color.Transparent;
            this.button.buttonStyle = buttonStyle3;
            this.button.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.button.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(103)))), ((int)(((byte)(121)))));
            this.button.hoverIcon = ((System.Drawing.Bitmap)(null));
            this.button.icon = global::RalraRex.Properties.Resources.upgradeRightArrow;
            this.button.iconLeftPadding = 6;
            this.button.leftAlignIcon = false;
            this.button.Location = new System.Drawing.Point(21, 69);
            this.button.Name = "button";
            this.button.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.Regular;
            this.button.radius = 3F;
            this.button.showBackground = true;
            this.button.showIconSeperator = false;
            this.button.Size = new System.Drawing.Size(148, 29);
            this.button.TabIndex = 3;
            this.button.TabStop = false;
            this.button.text = "Upgrade Today";
            this.button.textAlignment = System.Drawing.StringAlignment.Center;
            this.button.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // h1Label
            // 
            this.h1Label.antiAlias = true;
            this.h1Label.autoSize = true;
            this.h1Label.BackColor = System.Drawing.Color.Transparent;
            this.h1Label.drawShadow = true;
            this.h1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h1Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.h1Label.gradientColor = System.Drawing.SystemColors.ControlText;
            this.h1Label.Location = new System.Drawing.Point(16, 11);
            this.h1Label.Margin = new System.Windows.Forms.Padding(2);
            this.h1Label.Name = "h1Label";
            this.h1Label.Size = new System.Drawing.Size(46, 23);
            this.h1Label.TabIndex = 1;
            this.h1Label.TabStop = false;
            this.h1Label.text = "Title";
            this.h1Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h1Label.useGradient = false;
            this.h1Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.buttonStyle = buttonStyle4;
            this.closeButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.closeButton.hoverIcon = ((System.Drawing.Bitmap)(null));
            this.closeButton.icon = ((System.Drawing.Bitmap)(null));
            this.closeButton.iconLeftPadding = 8;
            this.closeButton.leftAlignIcon = true;
            this.closeButton.Location = new System.Drawing.Point(347, 5);
            this.closeButton.Name = "closeButton";
            this.closeButton.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.Regular;
            this.closeButton.radius = 3F;
            this.closeButton.showBackground = true;
            this.closeButton.showIconSeperator = false;
            this.closeButton.Size = new System.Drawing.Size(16, 18);
            this.closeButton.TabIndex = 0;
            this.closeButton.TabStop = false;
            this.closeButton.text = "X";
            this.closeButton.textAlignment = System.Drawing.StringAlignment.Far;
            this.closeButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.closeButton_MouseClick);
            // 
            // TrayPopup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(370, 111);
            this.Controls.Add(this.fastDrawPictureBox1);
            this.Controls.Add(this.fastTableLayoutPanel1);
            this.Controls.Add(this.button);
            this.Controls.Add(this.h1Label);
            this.Controls.Add(this.closeButton);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size(370, 111);
            this.Name = "TrayPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            this.fastTableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private RalraRex.Controls.SkinV2.Button closeButton;
        private RalraRex.Controls.SkinV2.ShadowLabel h1Label;
        private RalraRex.Controls.SkinV2.ShadowLabel h2Label;
        private RalraRex.Controls.SkinV2.Button button;
        private RalraRex.Controls.FastDrawPictureBox fastDrawPictureBox1;
        private RalraRex.Controls.SkinV2.FastTableLayoutPanel fastTableLayoutPanel1;
    }
}
