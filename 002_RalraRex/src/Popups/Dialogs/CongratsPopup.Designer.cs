namespace RalraRex.Popups.Dialogs
{
    partial class CongratsPopup
    {
        private System.ComponentModel.IContainer components = null;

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
            this.h1Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.h2Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.h3Label = new RalraRex.Controls.SkinV2.ShadowLabel();
            this.imageBox = new RalraRex.Controls.FastDrawPictureBox();
            this.fastTableLayoutPanel1 = new RalraRex.Controls.SkinV2.FastTableLayoutPanel(this.components);
            this.button = new RalraRex.Controls.SkinV2.Button();
            this.fastTableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // h1Label
            // 
            this.h1Label.antiAlias = true;
            this.h1Label.autoSize = true;
            this.h1Label.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.SetColumnSpan(this.h1Label, 2);
            this.h1Label.drawShadow = true;
            this.h1Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 40F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h1Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(54)))), ((int)(((byte)(68)))), ((int)(((byte)(81)))));
            this.h1Label.gradientColor = System.Drawing.Color.FromArgb(((int)(((byte)(86)))), ((int)(((byte)(113)))), ((int)(((byte)(180)))));
            this.h1Label.Location = new System.Drawing.Point(10, 12);
            this.h1Label.Margin = new System.Windows.Forms.Padding(10, 12, 3, 10);
            this.h1Label.Name = "h1Label";
            this.h1Label.Size = new System.Drawing.Size(319, 52);
            this.h1Label.TabIndex = 0;
            this.h1Label.text = "Congratulations!";
            this.h1Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h1Label.useGradient = true;
            this.h1Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // h2Label
            // 
            this.h2Label.antiAlias = true;
            this.h2Label.autoSize = true;
            this.h2Label.BackColor = System.Drawing.Color.Transparent;
            this.h2Label.drawShadow = true;
            this.h2Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h2Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(55)))), ((int)(((byte)(55)))), ((int)(((byte)(55)))));
            this.h2Label.gradientColor = System.Drawing.SystemColors.ControlText;
            this.h2Label.Location = new System.Drawing.Point(18, 80);
            this.h2Label.Margin = new System.Windows.Forms.Padding(18, 6, 6, 8);
            this.h2Label.Name = "h2Label";
            this.h2Label.Size = new System.Drawing.Size(265, 24);
            this.h2Label.TabIndex = 1;
            this.h2Label.text = "Your first backup is complete.";
            this.h2Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h2Label.useGradient = false;
            this.h2Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // h3Label
            // 
            this.h3Label.antiAlias = true;
            this.h3Label.autoSize = true;
            this.h3Label.BackColor = System.Drawing.Color.Transparent;
            this.h3Label.drawShadow = true;
            this.h3Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.h3Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(104)))), ((int)(((byte)(104)))), ((int)(((byte)(105)))));
            this.h3Label.gradientColor = System.Drawing.SystemColors.ControlText;
            this.h3Label.Location = new System.Drawing.Point(20, 114);
            this.h3Label.Margin = new System.Windows.Forms.Padding(20, 2, 2, 2);
            this.h3Label.Name = "h3Label";
            this.h3Label.Size = new System.Drawing.Size(315, 22);
            this.h3Label.TabIndex = 2;
            this.h3Label.text = "However not all your files were backed up";
            this.h3Label.textAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.h3Label.useGradient = false;
            this.h3Label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // imageBox
            // 
            this.imageBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.imageBox.BackColor = System.Drawing.Color.Transparent;
            this.imageBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.imageBox.Location = new System.Drawing.Point(430, 88);
            this.imageBox.Margin = new System.Windows.Forms.Padding(0, 0, 10, 20);
            this.imageBox.Name = "imageBox";
            this.imageBox.Size = new System.Drawing.Size(153, 152);
            this.imageBox.TabIndex = 3;
            this.imageBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // fastTableLayoutPanel1
            // 
            this.fastTableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.fastTableLayoutPanel1.AutoSize = true;
            this.fastTableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.fastTableLayoutPanel1.ColumnCount = 2;
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.fastTableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 182F));
            this.fastTableLayoutPanel1.Controls.Add(this.h2Label, 0, 1);
            this.fastTableLayoutPanel1.Controls.Add(this.h1Label, 0, 0);
            this.fastTableLayoutPanel1.Controls.Add(this.h3Label, 0, 2);
            this.fastTableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.fastTableLayoutPanel1.Name = "fastTableLayoutPanel1";
            this.fastTableLayoutPanel1.RowCount = 3;
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.fastTableLayoutPanel1.Size = new System.Drawing.Size(563, 142);
            this.fastTableLayoutPanel1.TabIndex = 4;
            this.fastTableLayoutPanel1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // button
            // 
            this.button.BackColor = System.Drawing.Color.Transparent;
            RalraRex.Controls.SkinV2.ButtonStyle buttonStyle1 = new RalraRex.Controls.SkinV2.ButtonStyle();
            this.button.buttonStyle = buttonStyle1;
            this.button.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.button.ForeColor = System.Drawing.Color.White;
            this.button.hoverIcon = null;
            this.button.icon = global::RalraRex.Properties.Resources.whiteRightArrow;
            this.button.iconLeftPadding = 16;
            this.button.leftAlignIcon = false;
            this.button.Location = new System.Drawing.Point(34, 174);
            this.button.Name = "button";
            this.button.predifinedButtonStyle = RalraRex.Controls.SkinV2.ButtonStyleFactory.ButtonStyles.SKINNED_BUY_NOW;
            this.button.radius = 3F;
            this.button.showBackground = true;
            this.button.showIconSeperator = true;
            this.button.Size = new System.Drawing.Size(292, 43);
            this.button.TabIndex = 5;
            this.button.text = "Backup These Files Now!";
            this.button.textAlignment = System.Drawing.StringAlignment.Center;
            this.button.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            // 
            // CongratsPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(584, 256);
            this.Controls.Add(this.imageBox);
            this.Controls.Add(this.button);
            this.Controls.Add(this.fastTableLayoutPanel1);
            this.MinimumSize = new System.Drawing.Size(590, 284);
            this.Name = "CongratsPopup";
            this.Text = "";
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.button_MouseClick);
            this.fastTableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Controls.SkinV2.ShadowLabel h1Label;
        private Controls.SkinV2.ShadowLabel h2Label;
        private Controls.SkinV2.ShadowLabel h3Label;
        private Controls.FastDrawPictureBox imageBox;
        private Controls.SkinV2.FastTableLayoutPanel fastTableLayoutPanel1;
        private Controls.SkinV2.Button button;
    }
}
