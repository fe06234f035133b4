namespace S16Tool.Resources
{

    partial class Menu
    {
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.Label menu_back;
        private System.Windows.Forms.PictureBox backIcon;
        public System.Windows.Forms.Label menu_6;
        public System.Windows.Forms.Label menu_5;
        public System.Windows.Forms.Label menu_4;
        public System.Windows.Forms.Label menu_3;
        public System.Windows.Forms.Label menu_2;
        public System.Windows.Forms.Label menu_1;
        public System.Windows.Forms.Label menu_0;
        public System.Windows.Forms.PictureBox menu_bottom;
        private System.Windows.Forms.PictureBox menu_top;
        public System.Windows.Forms.PictureBox menu_center;
        private BigButton setButton;
        public System.Windows.Forms.ComboBox parsetComboBox;
        public System.Windows.Forms.Label menu_7;
        private DeviceStatusIndicator itsStateIndicator;
        public System.Windows.Forms.Label menu_8;
        public System.Windows.Forms.Label print_menu;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Menu));
            this.menu_back = new System.Windows.Forms.Label();
            this.backIcon = new System.Windows.Forms.PictureBox();
            this.menu_6 = new System.Windows.Forms.Label();
            this.menu_5 = new System.Windows.Forms.Label();
            this.menu_4 = new System.Windows.Forms.Label();
            this.menu_3 = new System.Windows.Forms.Label();
            this.menu_2 = new System.Windows.Forms.Label();
            this.menu_1 = new System.Windows.Forms.Label();
            this.menu_0 = new System.Windows.Forms.Label();
            this.menu_bottom = new System.Windows.Forms.PictureBox();
            this.menu_top = new System.Windows.Forms.PictureBox();
            this.menu_center = new System.Windows.Forms.PictureBox();
            this.menu_7 = new System.Windows.Forms.Label();
            this.menu_8 = new System.Windows.Forms.Label();
            this.print_menu = new System.Windows.Forms.Label();
            this.itsStateIndicator = new DeviceStatusIndicator();
            this.setButton = new BigButton();
            this.parsetComboBox = new System.Windows.Forms.ComboBox();
            this.menu_back.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.backIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.menu_bottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.menu_top)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.menu_center)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.setButton)).BeginInit();
            this.SuspendLayout();
            // 
            // menu_back
            // 
            this.menu_back.BackColor = System.Drawing.Color.Transparent;
            this.menu_back.Controls.Add(this.backIcon);
            this.menu_back.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_back.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_back.ForeColor = System.Drawing.Color.Silver;
            this.menu_back.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_back.Location = new System.Drawing.Point(0, 305);
            this.menu_back.Name = "menu_back";
            this.menu_back.Size = new System.Drawing.Size(190, 25);
            this.menu_back.TabIndex = 40;
            this.menu_back.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_back.Visible = false;
            this.menu_back.Click += new System.EventHandler(this.menu_Click);
            this.menu_back.MouseEnter += new System.EventHandler(this.back_MouseEnter);
            this.menu_back.MouseLeave += new System.EventHandler(this.back_MouseLeave);
            // 
            // backIcon
            // 
            this.backIcon.BackColor = System.Drawing.Color.Transparent;
            this.backIcon.Image = global::S16Tool.Properties.Resources.nyil_190;
            this.backIcon.Location = new System.Drawing.Point(36, 7);
            this.backIcon.Name = "backIcon";
            this.backIcon.Size = new System.Drawing.Size(20, 10);
            this.backIcon.TabIndex = 30;
            this.backIcon.TabStop = false;
            this.backIcon.Click += new System.EventHandler(this.back_Click);
            this.backIcon.MouseEnter += new System.EventHandler(this.back_MouseEnter);
            this.backIcon.MouseLeave += new System.EventHandler(this.back_MouseLeave);
            // 
            // menu_6
            // 
            this.menu_6.BackColor = System.Drawing.Color.Transparent;
            this.menu_6.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_6.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_6.ForeColor = System.Drawing.Color.Silver;
            this.menu_6.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_6.Location = new System.Drawing.Point(0, 190);
            this.menu_6.Name = "menu_6";
            this.menu_6.Size = new System.Drawing.Size(190, 25);
            this.menu_6.TabIndex = 39;
            this.menu_6.Text = "        6";
            this.menu_6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_6.Visible = false;
            this.menu_6.Click += new System.EventHandler(this.menu_Click);
            this.menu_6.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_6.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_5
            // 
            this.menu_5.BackColor = System.Drawing.Color.Transparent;
            this.menu_5.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_5.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_5.ForeColor = System.Drawing.Color.Silver;
            this.menu_5.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_5.Location = new System.Drawing.Point(0, 160);
            this.menu_5.Name = "menu_5";
            this.menu_5.Size = new System.Drawing.Size(190, 25);
            this.menu_5.TabIndex = 38;
            this.menu_5.Text = "        5";
            this.menu_5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_5.Visible = false;
            this.menu_5.Click += new System.EventHandler(this.menu_Click);
            this.menu_5.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_5.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_4
            // 
            this.menu_4.BackColor = System.Drawing.Color.Transparent;
            this.menu_4.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_4.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_4.ForeColor = System.Drawing.Color.Silver;
            this.menu_4.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_4.Location = new System.Drawing.Point(0, 130);
            this.menu_4.Name = "menu_4";
            this.menu_4.Size = new System.Drawing.Size(190, 25);
            this.menu_4.TabIndex = 37;
            this.menu_4.Text = "        4";
            this.menu_4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_4.Visible = false;
            this.menu_4.Click += new System.EventHandler(this.menu_Click);
            this.menu_4.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_4.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_3
            // 
            this.menu_3.BackColor = System.Drawing.Color.Transparent;
            this.menu_3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_3.ForeColor = System.Drawing.Color.Silver;
            this.menu_3.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_3.Location = new System.Drawing.Point(0, 100);
            this.menu_3.Name = "menu_3";
            this.menu_3.Size = new System.Drawing.Size(190, 25);
            this.menu_3.TabIndex = 36;
            this.menu_3.Text = "        3";
            this.menu_3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_3.Visible = false;
            this.menu_3.Click += new System.EventHandler(this.menu_Click);
            this.menu_3.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_3.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_2
            // 
            this.menu_2.BackColor = System.Drawing.Color.Transparent;
            this.menu_2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_2.ForeColor = System.Drawing.Color.Silver;
            this.menu_2.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_2.Location = new System.Drawing.Point(0, 70);
            this.menu_2.Name = "menu_2";
            this.menu_2.Size = new System.Drawing.Size(190, 25);
            this.menu_2.TabIndex = 35;
            this.menu_2.Text = "        2";
            this.menu_2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_2.Visible = false;
            this.menu_2.Click += new System.EventHandler(this.menu_Click);
            this.menu_2.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_2.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_1
            // 
            this.menu_1.BackColor = System.Drawing.Color.Transparent;
            this.menu_1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_1.ForeColor = System.Drawing.Color.Silver;
            this.menu_1.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_1.Location = new System.Drawing.Point(0, 40);
            this.menu_1.Name = "menu_1";
            this.menu_1.Size = new System.Drawing.Size(190, 25);
            this.menu_1.TabIndex = 34;
            this.menu_1.Text = "        1";
            this.menu_1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_1.Visible = false;
            this.menu_1.Click += new System.EventHandler(this.menu_Click);
            this.menu_1.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_1.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_0
            // 
            this.menu_0.BackColor = System.Drawing.Color.Transparent;
            this.menu_0.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_0.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_0.ForeColor = System.Drawing.Color.Silver;
            this.menu_0.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_0.Location = new System.Drawing.Point(0, 10);
            this.menu_0.Name = "menu_0";
            this.menu_0.Size = new System.Drawing.Size(190, 25);
            this.menu_0.TabIndex = 33;
            this.menu_0.Text = "        0";
            this.menu_0.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_0.Visible = false;
            this.menu_0.Click += new System.EventHandler(this.menu_Click);
            this.menu_0.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_0.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_bottom
            // 
            this.menu_bottom.Image = global::S16Tool.Properties.Resources.menu_bottom;
            this.menu_bottom.Location = new System.Drawing.Point(0, 375);
            this.menu_bottom.Name = "menu_bottom";
            this.menu_bottom.Size = new System.Drawing.Size(190, 32);
            this.menu_bottom.TabIndex = 32;
            this.menu_bottom.TabStop = false;
            // 
            // menu_top
            // 
            this.menu_top.Image = global::S16Tool.Properties.Resources.menu_top;
            this.menu_top.Location = new System.Drawing.Point(0, 0);
            this.menu_top.Name = "menu_top";
            this.menu_top.Size = new System.Drawing.Size(190, 10);
            this.menu_top.TabIndex = 31;
            this.menu_top.TabStop = false;
            // 
            // menu_center
            // 
            this.menu_center.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_center.Location = new System.Drawing.Point(0, 10);
            this.menu_center.Name = "menu_center";
            this.menu_center.Size = new System.Drawing.Size(190, 365);
            this.menu_center.TabIndex = 30;
            this.menu_center.TabStop = false;
            // 
            // menu_7
            // 
            this.menu_7.BackColor = System.Drawing.Color.Transparent;
            this.menu_7.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_7.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_7.ForeColor = System.Drawing.Color.Silver;
            this.menu_7.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_7.Location = new System.Drawing.Point(0, 220);
            this.menu_7.Name = "menu_7";
            this.menu_7.Size = new System.Drawing.Size(190, 25);
            this.menu_7.TabIndex = 41;
            this.menu_7.Text = "        7";
            this.menu_7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_7.Visible = false;
            this.menu_7.Click += new System.EventHandler(this.menu_Click);
            this.menu_7.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_7.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // menu_8
            // 
            this.menu_8.BackColor = System.Drawing.Color.Transparent;
            this.menu_8.Cursor = System.Windows.Forms.Cursors.Hand;
            this.menu_8.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.menu_8.ForeColor = System.Drawing.Color.Silver;
            this.menu_8.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.menu_8.Location = new System.Drawing.Point(0, 250);
            this.menu_8.Name = "menu_8";
            this.menu_8.Size = new System.Drawing.Size(190, 25);
            this.menu_8.TabIndex = 43;
            this.menu_8.Text = "        8";
            this.menu_8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menu_8.Visible = false;
            this.menu_8.Click += new System.EventHandler(this.menu_Click);
            this.menu_8.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.menu_8.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // print_menu
            // 
            this.print_menu.BackColor = System.Drawing.Color.Transparent;
            this.print_menu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.print_menu.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.print_menu.ForeColor = System.Drawing.Color.Silver;
            this.print_menu.Image = global::S16Tool.Properties.Resources.menu_bg2;
            this.print_menu.Location = new System.Drawing.Point(0, 280);
            this.print_menu.Name = "print_menu";
            this.print_menu.Size = new System.Drawing.Size(190, 25);
            this.print_menu.TabIndex = 44;
            this.print_menu.Text = "        print";
            this.print_menu.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.print_menu.Visible = false;
            this.print_menu.Click += new System.EventHandler(this.menu_Click);
            this.print_menu.MouseEnter += new System.EventHandler(this.menu_MouseEnter);
            this.print_menu.MouseLeave += new System.EventHandler(this.menu_MouseLeave);
            // 
            // itsStateIndicator
            // 
            this.itsStateIndicator.ActualState = new status();
            this.itsStateIndicator.BackColor = System.Drawing.Color.Transparent;
            this.itsStateIndicator.Location = new System.Drawing.Point(82, 413);
            this.itsStateIndicator.Name = "itsStateIndicator";
            this.itsStateIndicator.Size = new System.Drawing.Size(48, 48);
            this.itsStateIndicator.StopImage = global::S16Tool.Properties.Resources.state_stop;
            this.itsStateIndicator.TabIndex = 42;
            this.itsStateIndicator.WarningImage = global::S16Tool.Properties.Resources.state_warning;
            // 
            // setButton
            // 
            this.setButton.ButtonIndex = 0;
            this.setButton.ButtonText = "";
            this.setButton.GreyButton = true;
            this.setButton.Image = ((System.Drawing.Image)(resources.GetObject("setButton.Image")));
            this.setButton.Location = new System.Drawing.Point(22, 333);
            this.setButton.Name = "setButton";
            this.setButton.Size = new System.Drawing.Size(168, 36);
            this.setButton.TabIndex = 31;
            this.setButton.TabStop = false;
            this.setButton.Visible = false;
            this.setButton.ButtonClickEvent += new System.EventHandler<System.EventArgs>(this.setButton_Click);
            // 
            // parsetComboBox
            // 
            this.parsetComboBox.Visible = false;
            this.parsetComboBox.SelectedIndexChanged += new System.EventHandler(this.parsetComboBox_SelectedIndexChanged);
            // 
            // Menu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.Controls.Add(this.print_menu);
            this.Controls.Add(this.menu_8);
            this.Controls.Add(this.itsStateIndicator);
            this.Controls.Add(this.menu_7);
            this.Controls.Add(this.setButton);
            this.Controls.Add(this.parsetComboBox);
            this.Controls.Add(this.menu_back);
            this.Controls.Add(this.menu_6);
            this.Controls.Add(this.menu_5);
            this.Controls.Add(this.menu_4);
            this.Controls.Add(this.menu_3);
            this.Controls.Add(this.menu_2);
            this.Controls.Add(this.menu_1);
            this.Controls.Add(this.menu_0);
            this.Controls.Add(this.menu_bottom);
            this.Controls.Add(this.menu_top);
            this.Controls.Add(this.menu_center);
            this.MaximumSize = new System.Drawing.Size(190, 510);
            this.MinimumSize = new System.Drawing.Size(190, 510);
            this.Name = "Menu";
            this.Size = new System.Drawing.Size(190, 510);
            this.menu_back.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.backIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.menu_bottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.menu_top)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.menu_center)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.setButton)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
