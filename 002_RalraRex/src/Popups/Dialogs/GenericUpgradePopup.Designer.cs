namespace RalraRex.Popups.Dialogs
{
    partial class GenericUpgradePopup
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
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle1 = new RalraRex.Controls.SkinV2.ButtonStyle();
            this.fastTableLayoutPanel1 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.h1Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.button = new RalraRex.Controls.SkinV2.Button();
            this.h2Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.h3Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.rosetteBox = new RalraRex.Controls.FastDrawPictureBox();
            this.fastTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // fastTableLayoutPanel1
            // 
            this.fastTableLayoutPanel1.AutoSize = true;
            this.fastTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.ColumnCount = 3;
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.fastTableLayoutPanel1.Controls.Add(this.h1Label, 0, 0);
            this.fastTableLayoutPanel1.Controls.Add(this.button, 0, 3);
            this.fastTableLayoutPanel1.Controls.Add(this.h2Label, 0, 1);
            this.fastTableLayoutPanel1.Controls.Add(this.h3Label, 0, 2);
            this.fastTableLayoutPanel1.Controls.Add(this.rosetteBox, 2, 1);
            this.fastTableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.fastTableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.fastTableLayoutPanel1.Name = "fastTableLayoutPanel1";
            this.fastTableLayoutPanel1.RowCount = 4;
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.fastTableLayoutPanel1.Size = new System.Drawing.Size(534, 256);
            this.fastTableLayoutPanel1.TabIndex = 4;
            this.fastTableLayoutPanel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // h1Label
            // 
            this.h1Label.antiAlias = true;
            this.h1Label.autoSize = true;
            this.h1Label.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.SetColumnSpan(this.h1Label, 3);
            this.h1Label.drawShadow = true;
            this.h1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h1Label.ForeColor = System.Drawing.Color.FromArgb(54, 68, 81);
            this.h1Label.gradientColor = System.Drawing.Color.FromArgb(86, 113, 180);
            this.h1Label.Location = new System.Drawing.Point(10, 12);
            this.h1Label.Margin = new System.Windows.Forms.Padding(10, 12, 3, 10);
            this.h1Label.Name = "h1Label";
            this.h1Label.Size = new System.Drawing.Size(97, 52);
            this.h1Label.TabIndex = 0;
            this.h1Label.text = "Title";
            this.h1Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h1Label.useGradient = true;
            this.h1Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // button
            // 
            this.button.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.button.BackColor = System.Drawing.Color.Transparent;
            this.button.buttonStyle = buttonStyle1;
            this.fastTableLayoutPanel1.SetColumnSpan(this.button, 2);
            this.button.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.button.ForeColor = System.Drawing.Color.White;
            this.button.hoverIcon = null;
            this.button.icon = global::RalraRex.Properties.Resources.whiteRightArrow;
            this.button.iconLeftPadding = 16;
            this.button.leftAlignIcon = false;
            this.button.Location = new System.Drawing.Point(22, 176);
            this.button.Margin = new System.Windows.Forms.Padding(22, 3, 3, 3);
            this.button.Name = "button";
            this.button.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.ten;
            this.button.radius = 3F;
            this.button.showBackground = true;
            this.button.showIconSeperator = true;
            this.button.Size = new System.Drawing.Size(216, 43);
            this.button.TabIndex = 5;
            this.button.text = "Upgrade Today";
            this.button.textAlignment = System.Drawing.StringAlignment.Center;
            this.button.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // h2Label
            // 
            this.h2Label.antiAlias = true;
            this.h2Label.autoSize = true;
            this.h2Label.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.SetColumnSpan(this.h2Label, 2);
            this.h2Label.drawShadow = true;
            this.h2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h2Label.ForeColor = System.Drawing.Color.FromArgb(55, 55, 55);
            this.h2Label.gradientColor = System.Drawing.SystemColors.ControlText;
            this.h2Label.Location = new System.Drawing.Point(18, 80);
            this.h2Label.Margin = new System.Windows.Forms.Padding(18, 6, 6, 8);
            this.h2Label.Name = "h2Label";
            this.h2Label.Size = new System.Drawing.Size(80, 25);
            this.h2Label.TabIndex = 1;
            this.h2Label.text = "Caption";
            this.h2Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h2Label.useGradient = false;
            this.h2Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // h3Label
            // 
            this.h3Label.antiAlias = true;
            this.h3Label.autoSize = true;
            this.h3Label.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.SetColumnSpan(this.h3Label, 2);
            this.h3Label.drawShadow = true;
            this.h3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h3Label.ForeColor = System.Drawing.Color.FromArgb(104, 104, 105);
            this.h3Label.gradientColor = System.Drawing.SystemColors.ControlText;
            this.h3Label.Location = new System.Drawing.Point(20, 115);
            this.h3Label.Margin = new System.Windows.Forms.Padding(20, 2, 2, 2);
            this.h3Label.Name = "h3Label";
            this.h3Label.Size = new System.Drawing.Size(68, 22);
            this.h3Label.TabIndex = 2;
            this.h3Label.text = "Caption";
            this.h3Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h3Label.useGradient = false;
            this.h3Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // rosetteBox
            // 
            this.rosetteBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.rosetteBox.BackColor = System.Drawing.Color.Transparent;
            this.rosetteBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.rosetteBox.Location = new System.Drawing.Point(382, 81);
            this.rosetteBox.Margin = new System.Windows.Forms.Padding(0, 0, 10, 20);
            this.rosetteBox.Name = "rosetteBox";
            this.fastTableLayoutPanel1.SetRowSpan(this.rosetteBox, 3);
            this.rosetteBox.Size = new System.Drawing.Size(142, 155);
            this.rosetteBox.TabIndex = 3;
            this.rosetteBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // GenericUpgradePopup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(534, 256);
            this.Controls.Add(this.fastTableLayoutPanel1);
            this.MinimumSize = new System.Drawing.Size(540, 284);
            this.Name = "GenericUpgradePopup";
            this.Text = "";
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            this.fastTableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private RalraRex.Controls.SkinV2.ShadowLabel h1Label;
        private RalraRex.Controls.SkinV2.ShadowLabel h2Label;
        private RalraRex.Controls.SkinV2.ShadowLabel h3Label;
        private RalraRex.Controls.FastDrawPictureBox rosetteBox;
        private RalraRex.Controls.SkinV2.FastTableLayoutPanel fastTableLayoutPanel1;
        private RalraRex.Controls.SkinV2.Button button;
    }
}
