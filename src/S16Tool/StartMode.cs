/*
 * Handles the start screen. The constructor invalidates whichever mode was active before, except
 * on the first call, when there is none. Validate stops communication and destroys the current UI.
 * Unless the form is already borderless, it then shrinks the form to a 638×420 borderless window
 * centred on the chosen screen, adds the licence suffix to the title, hides the main content and
 * menu, and shows the start page. ControlStatus enables the device, baud rate and port rows only
 * while the program is stopped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using S16Tool.Lines;
using S16Tool.Resources;

namespace S16Tool
{
    internal class StartMode : AppMode
    {
        #region members

        protected MainForm ui;

        #endregion
        
#region constructors destructor
        public StartMode(MainForm _userInterface)
        {
            ui = _userInterface;
            if (ui.itsAppMode == null) //first time
            {
                return;
            }
            ui.itsAppMode.Invalidate();
            ui.LanguageFlagsVisible = true;
        }
    #endregion

#region IAppMode interface implementation
        public virtual void Validate()
        {
            Log.Detailed("Entering to Start mode");
            StopCommunication();
            ui.WindowState = FormWindowState.Normal;
            ui.DestroyUI();
            ui.pictureBack.Visible = false;
            // A borderless form means the start layout is already in place, so only the current
            // page is reset.
            if (ui.FormBorderStyle == FormBorderStyle.None)
            {
                ui.itsCurrentPage = ui.itsStartPage;
                return;
            }

            Screen[] screens = Screen.AllScreens;
            Screen displayScreen = Screen.PrimaryScreen;
            // With exactly two screens and the primary screen not requested, the non-primary one
            // is used; any other screen count keeps the primary.
            if (!ui.showOnPrimaryScreen && screens.Length == 2)
            {
                displayScreen = (screens[0].Primary) ? screens[1] : screens[0];
            }
            Rectangle rec = displayScreen.Bounds;
            ui.MinimumSize = new Size(0, 0);
            ui.FormBorderStyle = FormBorderStyle.None;
            ui.Size = new Size(638, 420);
            // Centring example: a 1920×1080 screen at origin gives x = (1920−638)/2 = 641 and y =
            // (1080−420)/2 = 330.
            ui.Location = new Point(rec.X + (rec.Width - ui.Size.Width) / 2, rec.Y + (rec.Height - ui.Size.Height) / 2);
            ui.main_container.Location = new Point(0, 0);
            ui.main_container.Size = ui.Size;
            ui.main_container.BorderStyle = BorderStyle.FixedSingle;
            StartPageContainer spc = ui.startpage_container;
            Panel cp = ui.connection_container;
            // Both panels are placed at the same point 85 px down, so they overlap and are swapped
            // by visibility.
            spc.Location = cp.Location = new Point(0, 85);

            // Full rights require either one fixed domain name or a valid licence.
            ui.startpage_container.FullUserRights = (Environment.UserDomainName == "SELTELOR" || Utility.IsValidLicence());
            if (ui.startpage_container.FullUserRights)
            {
                // Any earlier " - " suffix is cut off first, so repeated visits do not append a
                // second one.
                if (ui.appNameLabel.Text.Contains(" - "))
                {
                    ui.appNameLabel.Text = ui.appNameLabel.Text.Remove(ui.appNameLabel.Text.IndexOf(" - "));
                }
                ui.appNameLabel.Text += (Environment.UserDomainName == "SELTELOR" ? " - Seltelor license" : " - Personal license");
            }

            ui.LanguageFlagsVisible = true;
            ui.startpage_container.SetLanguage();
            ui.connection_container.Size = ui.startpage_container.Size;
            ui.MainContentVisible = false;
            ui.content_startHeader.Visible = true;
            ui.content_startBottom.Visible = true;
            ui.logo.Visible = false;
            ui.StatusStrip.Visible = false;
            ui.itsButtonBox.Visible = false;
            ui.itsLogBox.Visible = false;

            ui.menu.SetVisibilityOfMenuElements(new MenuVisibility()); // teljesen elrejto

            ui.startpage_container.SetUI(ui);
            ui.itsCurrentPage = ui.itsStartPage;
            ui.actualMessage.Text = string.Empty;
            ui.FadeIn();
        }

        public virtual void Invalidate()
        {
            ui.DestroyUI();
            ui.SetRegistry();
        }
#endregion

        protected virtual void CreateStaticPages()
        {
            ;
        }

        public virtual void ControlStatus()
        {
            AdvancedLine devices = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices");
            AdvancedLine baudrate = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("baudrate");
            AdvancedLine comport = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("link");
            // Without a devices row nothing changes; baud rate and port are updated only when both
            // rows exist.
            if (devices == null)
            {
                return;
            }
            devices.Enabled = (ui.programState == Status.Stopped);
            if (baudrate != null && comport != null)
            {
                comport.Enabled = baudrate.Enabled = (ui.programState == Status.Stopped);
            }
        }

        #region IAppMode interface members
        public virtual bool IsPageLeaveAllowed()
        {
            return true;
        }

        public void LeavePage(FunctionPage page)
        {
            ;
        }

        public virtual void StartCommunication()
        {
            ui.StartThreads();
        }

        public virtual void StopCommunication()
        {
            ui.StopThreads();
        }
        public virtual bool ShowCOM
        {
            get { return false; }
        }

        public bool IsResizeAllowed
        {
            get { return false; }
        }

        public virtual bool IsConfigNeeded
        {
            get { return true; }
            set { }
        }

        public bool IsPeriodicLogNeeded
        {
            get { return false; }
        }

        public bool IsConnectionNeeded
        {
            get { return false; }
        }

        public bool IsDeviceRefreshPermitted
        {
            get{ return false; }
        }

        public void DeviceConnected()
        {
            ;
        }
        #endregion
    }
}
