namespace S16Tool
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.Panel main_container;
        public S16Tool.Resources.StartPageContainer startpage_container;
        public System.Windows.Forms.Panel connection_container;
        public System.Windows.Forms.Panel devinfo_container;
        public System.Windows.Forms.Panel param_container;
        public System.Windows.Forms.Panel settings_container;
        public System.Windows.Forms.Panel online_container;
        public System.Windows.Forms.Panel events_container;
        public System.Windows.Forms.Panel help_container;
        public System.Windows.Forms.Panel advanced_container;
        public System.Windows.Forms.Panel corrections_container;
        public System.Windows.Forms.Panel content_startHeader;
        public System.Windows.Forms.Panel content_startBottom;
        public S16Tool.Resources.Menu menu;
        public S16Tool.Resources.AdvancedPictureBox pictureBack;
        public System.Windows.Forms.PictureBox logo;
        public System.Windows.Forms.Label appNameLabel;
        public System.Windows.Forms.Label page_name;
        public System.Windows.Forms.Label actualMessage;
        public System.Windows.Forms.StatusStrip StatusStrip;
        public ButtonBox itsButtonBox;
        public LogBox itsLogBox;
        private System.Windows.Forms.ToolStripStatusLabel deviceNameLabel;
        private System.Windows.Forms.ToolStripStatusLabel deviceSubLabel;
        private System.Windows.Forms.PictureBox flag_en;
        private System.Windows.Forms.PictureBox flag_hu;
        private S16Tool.Resources.AdvancedPictureBox closeButton;
        private S16Tool.Resources.CustomProgressBar itsProgressBar;
        private System.Windows.Forms.Timer itsLogTimer;
        private System.Windows.Forms.Timer itsOnlineTimer;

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
            this.components = new System.ComponentModel.Container();
            this.main_container = new System.Windows.Forms.Panel();
            this.startpage_container = new S16Tool.Resources.StartPageContainer();
            this.connection_container = new System.Windows.Forms.Panel();
            this.devinfo_container = new System.Windows.Forms.Panel();
            this.param_container = new System.Windows.Forms.Panel();
            this.settings_container = new System.Windows.Forms.Panel();
            this.online_container = new System.Windows.Forms.Panel();
            this.events_container = new System.Windows.Forms.Panel();
            this.help_container = new System.Windows.Forms.Panel();
            this.advanced_container = new System.Windows.Forms.Panel();
            this.corrections_container = new System.Windows.Forms.Panel();
            this.content_startHeader = new System.Windows.Forms.Panel();
            this.content_startBottom = new System.Windows.Forms.Panel();
            this.menu = new S16Tool.Resources.Menu();
            this.pictureBack = new S16Tool.Resources.AdvancedPictureBox();
            this.logo = new System.Windows.Forms.PictureBox();
            this.appNameLabel = new System.Windows.Forms.Label();
            this.page_name = new System.Windows.Forms.Label();
            this.actualMessage = new System.Windows.Forms.Label();
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.deviceNameLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.deviceSubLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.itsButtonBox = new ButtonBox();
            this.itsLogBox = new LogBox();
            this.flag_en = new System.Windows.Forms.PictureBox();
            this.flag_hu = new System.Windows.Forms.PictureBox();
            this.closeButton = new S16Tool.Resources.AdvancedPictureBox();
            this.itsProgressBar = new S16Tool.Resources.CustomProgressBar();
            this.itsLogTimer = new System.Windows.Forms.Timer(this.components);
            this.itsOnlineTimer = new System.Windows.Forms.Timer(this.components);
            this.main_container.SuspendLayout();
            this.content_startHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // page containers: hidden until their page is shown
            // 
            foreach (System.Windows.Forms.Panel container in this.PageContainers)
            {
                container.AutoScroll = true;
                container.BackColor = System.Drawing.Color.White;
                container.Location = new System.Drawing.Point(0, UIParameters.H1_MARGIN);
                container.Size = new System.Drawing.Size(638, 250);
                container.Visible = false;
                this.main_container.Controls.Add(container);
            }
            // 
            // startpage_container
            // 
            this.startpage_container.Location = new System.Drawing.Point(0, 85);
            this.startpage_container.Name = "startpage_container";
            // 
            // content_startHeader
            // 
            this.content_startHeader.BackgroundImage = global::S16Tool.Properties.Resources.header;
            this.content_startHeader.Controls.Add(this.appNameLabel);
            this.content_startHeader.Controls.Add(this.flag_en);
            this.content_startHeader.Controls.Add(this.flag_hu);
            this.content_startHeader.Controls.Add(this.closeButton);
            this.content_startHeader.Location = new System.Drawing.Point(0, 0);
            this.content_startHeader.Size = new System.Drawing.Size(636, 85);
            this.content_startHeader.MouseDown += new System.Windows.Forms.MouseEventHandler(this.content_startHeader_MouseDown);
            this.content_startHeader.MouseMove += new System.Windows.Forms.MouseEventHandler(this.content_startHeader_MouseMove);
            // 
            // appNameLabel
            // 
            this.appNameLabel.AutoSize = true;
            this.appNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.appNameLabel.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Bold);
            this.appNameLabel.Location = new System.Drawing.Point(20, 30);
            this.appNameLabel.Text = "S16Tool";
            // 
            // flag_en, flag_hu
            // 
            this.flag_en.Name = "flag_en";
            this.flag_en.Image = global::S16Tool.Properties.Resources.flag_en;
            this.flag_en.Location = new System.Drawing.Point(530, 10);
            this.flag_en.Size = new System.Drawing.Size(24, 16);
            this.flag_en.Cursor = System.Windows.Forms.Cursors.Hand;
            this.flag_en.Click += new System.EventHandler(this.flag_en_Click);
            this.flag_hu.Name = "flag_hu";
            this.flag_hu.Image = global::S16Tool.Properties.Resources.flag_hu;
            this.flag_hu.Location = new System.Drawing.Point(560, 10);
            this.flag_hu.Size = new System.Drawing.Size(24, 16);
            this.flag_hu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.flag_hu.Click += new System.EventHandler(this.flag_hu_Click);
            // 
            // closeButton
            // 
            this.closeButton.Image = global::S16Tool.Properties.Resources.x_255;
            this.closeButton.MouseEnterImage = global::S16Tool.Properties.Resources.x_182_41_41;
            this.closeButton.Location = new System.Drawing.Point(606, 10);
            this.closeButton.Size = new System.Drawing.Size(16, 16);
            this.closeButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // content_startBottom
            // 
            this.content_startBottom.BackgroundImage = global::S16Tool.Properties.Resources.content_bottom_main;
            this.content_startBottom.Location = new System.Drawing.Point(0, 335);
            this.content_startBottom.Size = new System.Drawing.Size(636, 83);
            // 
            // page_name
            // 
            this.page_name.AutoSize = false;
            this.page_name.Size = new System.Drawing.Size(600, 30);
            this.page_name.Font = new System.Drawing.Font("Verdana", 16F, System.Drawing.FontStyle.Bold);
            this.page_name.ForeColor = Colors.seltelorRed;
            this.page_name.Location = new System.Drawing.Point(UIParameters.MAIN_MARGIN, 15);
            this.page_name.Visible = false;
            // 
            // main_container
            // 
            this.main_container.Controls.Add(this.page_name);
            this.main_container.Controls.Add(this.startpage_container);
            this.main_container.Controls.Add(this.content_startHeader);
            this.main_container.Controls.Add(this.content_startBottom);
            this.main_container.BackColor = System.Drawing.Color.White;
            this.main_container.Location = new System.Drawing.Point(0, 0);
            this.main_container.Size = new System.Drawing.Size(638, 420);
            // 
            // menu
            // 
            this.menu.Location = new System.Drawing.Point(6, 70);
            this.menu.MenuElementClicked += this.menu_MenuElementClicked;
            this.menu.MenuButtonClicked += this.menu_MenuButtonClicked;
            this.menu.MenuComboBoxChanged += this.menu_MenuComboBoxChanged;
            // 
            // logo
            // 
            this.logo.Image = global::S16Tool.Properties.Resources.logo;
            this.logo.Location = new System.Drawing.Point(31, 5);
            this.logo.Size = new System.Drawing.Size(140, 61);
            this.logo.Visible = false;
            // 
            // pictureBack
            // 
            this.pictureBack.Image = global::S16Tool.Properties.Resources._3nyilas_keskeny_20x9_255;
            this.pictureBack.MouseEnterImage = global::S16Tool.Properties.Resources._3nyilas_keskeny_20x9_182_41_41;
            this.pictureBack.Location = new System.Drawing.Point(20, 395);
            this.pictureBack.Size = new System.Drawing.Size(20, 9);
            this.pictureBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBack.Visible = false;
            this.pictureBack.Click += new System.EventHandler(this.pictureBack_Click);
            // 
            // actualMessage
            // 
            this.actualMessage.AutoSize = true;
            this.actualMessage.BackColor = System.Drawing.Color.Transparent;
            this.actualMessage.Font = Fonts.f1;
            this.actualMessage.Location = new System.Drawing.Point(60, 392);
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.deviceNameLabel, this.deviceSubLabel });
            this.StatusStrip.Visible = false;
            // 
            // itsButtonBox, itsLogBox, itsProgressBar
            // 
            this.itsButtonBox.Visible = false;
            this.itsButtonBox.ButtonClicked += this.itsButtonBox_ButtonClicked;
            this.itsLogBox.Visible = false;
            this.itsProgressBar.Visible = false;
            // 
            // timers
            // 
            this.itsLogTimer.Interval = 200;
            this.itsLogTimer.Tick += new System.EventHandler(this.itsLogTimer_Tick);
            this.itsOnlineTimer.Interval = Online.INVALIDATION_INTERVAL_MILLISECONDS;
            this.itsOnlineTimer.Tick += new System.EventHandler(this.itsOnlineTimer_Tick);
            // 
            // MainForm
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(638, 420);
            this.Controls.Add(this.actualMessage);
            this.Controls.Add(this.pictureBack);
            this.Controls.Add(this.itsProgressBar);
            this.Controls.Add(this.main_container);
            this.Controls.Add(this.menu);
            this.Controls.Add(this.logo);
            this.Controls.Add(this.itsButtonBox);
            this.Controls.Add(this.itsLogBox);
            this.Controls.Add(this.StatusStrip);
            this.Name = "MainForm";
            this.Opacity = 0;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "S16Tool";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.content_startHeader.ResumeLayout(false);
            this.main_container.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
