namespace S16Tool.Resources
{
    partial class DeviceStatusIndicator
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

        #region Összetevő tervező által létrehozott kód

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.StatusIcon = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.StatusIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // StatusIcon
            // 
            this.StatusIcon.Cursor = System.Windows.Forms.Cursors.Default;
            this.StatusIcon.Location = new System.Drawing.Point(0, 0);
            this.StatusIcon.Name = "StatusIcon";
            this.StatusIcon.Size = new System.Drawing.Size(48, 48);
            this.StatusIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.StatusIcon.TabIndex = 0;
            this.StatusIcon.TabStop = false;
            this.StatusIcon.Visible = false;
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 0;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 0;
            this.toolTip1.ToolTipTitle = "Status";
            // 
            // DeviceStatusIndicator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.StatusIcon);
            this.Name = "DeviceStatusIndicator";
            this.Size = new System.Drawing.Size(48, 48);
            ((System.ComponentModel.ISupportInitialize)(this.StatusIcon)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox StatusIcon;
        private System.Windows.Forms.ToolTip toolTip1;

    }
}
