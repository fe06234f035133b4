using System;
using System.Windows.Forms;
using System.Drawing;

using S16Tool.Resources;

namespace S16Tool
{
	/// <summary>
	/// Mode for the small start screen, shown before the user picks USB connection or offline
	/// editing.
	/// </summary>
	class StartMode : AppMode
	{
		protected MainForm ui;

		public StartMode(MainForm _userInterface)
		{
			ui = _userInterface;
			
			// Tears down the previous mode before this one takes over the form.
			if(ui.itsAppMode != null)
			{
				ui.itsAppMode.Invalidate();
				ui.LanguageFlagsVisible = true;
			}
		}
		
		public virtual void Validate()
		{
			Log.Detailed("Entering to Start mode");
			StopCommunication();
			ui.WindowState = FormWindowState.Normal;
			ui.DestroyUI();
			ui.pictureBack.Visible = false;

			// A borderless form is already in start layout, so only the current page is reset and
			// the resize and relayout are skipped.
			if(ui.FormBorderStyle == FormBorderStyle.None)
			{
				ui.itsCurrentPage = ui.itsStartPage;
				return;
			}

			Screen[] screens = Screen.AllScreens;
			Screen targetScreen = Screen.PrimaryScreen;
			// With exactly two screens and the secondary preferred, the non-primary one is used;
			// any other count falls back to the primary screen.
			if(!ui.showOnPrimaryScreen && screens.Length == 2)
				targetScreen = screens[0].Primary ? screens[1] : screens[0];
			Rectangle workingArea = targetScreen.Bounds;

			// The minimum size is cleared first, otherwise the full-screen minimum would keep the
			// form from shrinking to 638x420.
			ui.MinimumSize = new Size(0,0);
			ui.FormBorderStyle = FormBorderStyle.None;
			ui.Size = new Size(638,420);
			// Centres the form on the target screen, e.g. a 1920x1080 screen at 0,0 gives 641,330.
			ui.Location = new Point(workingArea.X + (workingArea.Width - ui.Size.Width) / 2, workingArea.Y + (workingArea.Height - ui.Size.Height) / 2);
			ui.main_container.Location = new Point(0,0);
			ui.main_container.Size = ui.Size;
			ui.main_container.BorderStyle = BorderStyle.FixedSingle;
			StartPageContainer spc = ui.startpage_container;
			Panel pc = ui.connection_container;
			pc.Location = spc.Location = new Point(0, 85);

			ui.startpage_container.FullUserRights = Environment.UserDomainName == "SELTELOR" || Utility.IsValidLicence();
			if(ui.startpage_container.FullUserRights)
			{
				// Strips an earlier license suffix so repeated entries into this mode do not stack
				// suffixes on the title.
				if(ui.appNameLabel.Text.Contains(" - "))
					ui.appNameLabel.Text = ui.appNameLabel.Text.Remove(ui.appNameLabel.Text.IndexOf(" - "));
				ui.appNameLabel.Text += Environment.UserDomainName == "SELTELOR" ? " - Seltelor license" : " - Personal license";
			}
			
			ui.LanguageFlagsVisible = true;
			ui.startpage_container.SetLanguage();
			pc.Size = ui.startpage_container.Size;
			ui.MainContentVisible = false;
			ui.content_startHeader.Visible = true;
			ui.content_startBottom.Visible = true;
			ui.logo.Visible = false;
			ui.StatusStrip.Visible = false;
			ui.itsButtonBox.Visible = false;
			ui.itsLogBox.Visible = false;
			ui.menu.SetVisibilityOfMenuElements(new MenuVisibility());

			ui.startpage_container.SetUI(ui);
			ui.itsCurrentPage = ui.itsStartPage;
			ui.actualMessage.Text = String.Empty;

			ui.FadeIn();
		}
		
		public virtual void Invalidate()
		{
			ui.DestroyUI();
			ui.SetRegistry();
		}
		
		protected virtual void CreateStaticPages() {}
		
		public virtual void ControlStatus()
		{
			// The lookups return null when the connection page has no such line, hence the null
			// checks before enabling.
			AdvancedLine devices = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices");
			AdvancedLine baudrate = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("baudrate");
			AdvancedLine link = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("link");
			if (devices == null) return;
			devices.Enabled = ui.programState == Status.Stopped;
			if(baudrate != null && link != null)
				link.Enabled = baudrate.Enabled = ui.programState == Status.Stopped;
		}
		
		public virtual bool IsPageLeaveAllowed() { return true; }
		public void LeavePage(FunctionPage page) {}
		
		public virtual void StartCommunication() { ui.StartThreads();}
		public virtual void StopCommunication()	{ ui.StopThreads(); }
				
		public virtual bool ShowCOM { get { return false; } }

		public bool IsResizeAllowed { get { return false; } }

		public virtual bool IsConfigNeeded
		{
			get { return true; }
			// The setter ignores its value, so this mode always reports that a configuration is
			// needed.
			set { return; }
		}

		public bool IsPeriodicLogNeeded { get { return false; } }

		public bool IsConnectionNeeded { get { return false; } }
		public bool IsDeviceRefreshPermitted { get { return false; } }
		public void DeviceConnected() { }
	}
}
