namespace S16Tool.Resources
{
    partial class CustomProgressBar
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
            this.percentLabel = new System.Windows.Forms.Label();
            this.PaintTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // percentLabel
            // 
            this.percentLabel.AutoSize = true;
            this.percentLabel.BackColor = System.Drawing.Color.Transparent;
            this.percentLabel.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.percentLabel.Location = new System.Drawing.Point(162, 14);
            this.percentLabel.Name = "percentLabel";
            this.percentLabel.Size = new System.Drawing.Size(19, 13);
            this.percentLabel.TabIndex = 0;
            this.percentLabel.Text = "0%";
            // 
            // PaintTimer
            // 
            this.PaintTimer.Interval = 30;
            this.PaintTimer.Tick += new System.EventHandler(this.PaintTimer_Tick);
            // 
            // CustomProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.percentLabel);
            this.DoubleBuffered = true;
            this.Name = "CustomProgressBar";
            this.Size = new System.Drawing.Size(356, 42);
            this.SizeChanged += new System.EventHandler(this.CustomPBar_SizeChanged);
            this.VisibleChanged += new System.EventHandler(this.CustomProgressBar_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label percentLabel;
        private System.Windows.Forms.Timer PaintTimer;

    }
}
