/*
 * Holds the behaviour shared by the application modes entered from the start screen. It keeps the
 * main form and a fullScreen flag. ShowFullScreen switches the window to a maximized, resizable
 * layout and then sets the flag. Invalidate uses the flag to fade out only when that layout was
 * shown, and IsResizeAllowed reports it. Validate opens the connection page in the menu, and
 * subclasses supply ControlStatus and LeavePage.
 */
using System.Drawing;
using System.Windows.Forms;

namespace S16Tool
{
    internal abstract class NotStartMode : AppMode
    {
        protected readonly MainForm ui;
        protected bool fullScreen;

        public abstract void ControlStatus();
        public abstract void LeavePage(FunctionPage page);

        public NotStartMode(MainForm _userInterface)
        {
            ui = _userInterface;
        }
    
        #region AppMode interface implementation


        public virtual void Validate()
        {
            Log.Detailed("Entering to " + ToString());
            ui.menu.OpenMenuItem(ui.itsConnectionPage);

            ui.pictureBack.Visible = true;
            ui.LanguageFlagsVisible = false;
        }

        public virtual void Invalidate()
        {
            // A fade-out happens only if ShowFullScreen ran earlier in this mode.
            if (fullScreen)
            {
                ui.FadeOut();
            }
            ui.SetRegistry();
            ui.itsDeviceList.Dispose();
        }

        public bool IsPageLeaveAllowed()
        {
            // Passes this mode to the current page, so the page decides whether leaving is allowed
            // in this mode.
            return ui.itsCurrentPage.IsLeavePermitted(this);
        }

        public virtual void StartCommunication()
        {
            ui.StartThreads();
        }

        public virtual void StopCommunication()
        {
            ui.StopThreads();
            ui.actualMessage.Text = string.Empty;
        }

        public virtual bool ShowCOM
        {
            get{ return false; }
        }

        public bool IsResizeAllowed
        {
            get{ return fullScreen; }
        }

        public virtual bool IsConfigNeeded
        {
            get { return true; }
            set { }
        }

        public virtual bool IsPeriodicLogNeeded
        {
            get{ return false; }
        }

        public virtual bool IsConnectionNeeded
        {
            get{ return true; }
        }

        public bool IsDeviceRefreshPermitted
        {
            get{ return true; }
        }

        #endregion

        public virtual void DeviceConnected()
        {
            ;
        }

        protected virtual void ShowFullScreen()
        {
            // All layout changes happen between FadeOut and FadeIn, so the rebuild is not visible
            // while it happens.
            ui.FadeOut();

            ui.MinimumSize = new Size(1080, 760);
            ui.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            ui.WindowState = FormWindowState.Maximized;

            ui.logo.Visible = true;

            ui.main_container.BorderStyle = BorderStyle.None;
            ui.main_container.Location = new Point(202, 9);
            ui.MainContentVisible = true;
            ui.StatusStrip.Visible = true;
            ui.content_startBottom.Visible = ui.content_startHeader.Visible = false;
            ui.itsButtonBox.Visible = true;

            // Positions are recalculated after the visibility changes, and fullScreen is set
            // before FadeIn so that a later Invalidate knows to fade out.
            ui.SetLocationOfElements();
            fullScreen = true;
            ui.FadeIn();

            // Forces a resize at the end so the recalculated layout fits the maximized window
            // size.
            ui.PerformResize();
        }
    }
}
