using System.Windows.Forms;
using System.Drawing;
using S16Tool.Resources;

namespace S16Tool
{
	/// <summary>
	/// Base for the full-screen modes; it keeps the form reference and tracks whether the
	/// full-screen layout is active.
	/// </summary>
	abstract class NotStartMode : AppMode
	{
		public NotStartMode(MainForm _userInterface)
		{
			ui = _userInterface;
		}

		#region Mode dependent functions

		public abstract void ControlStatus();
		public abstract void LeavePage(FunctionPage page);

		public virtual void Validate()
		{
			Log.Detailed("Entering to " + ToString());
			ui.menu.OpenMenuItem(ui.itsConnectionPage);
			ui.pictureBack.Visible = true;
			ui.LanguageFlagsVisible = false;
		}
		public virtual void Invalidate()
		{
			// Fades only if full screen was shown; the small layout never faded in.
			if(fullScreen)
				ui.FadeOut();
			ui.SetRegistry();
			// Assumes the derived mode created a device list.
			ui.itsDeviceList.Dispose();
		}
		public bool IsPageLeaveAllowed()
		{
			return ui.itsCurrentPage.IsLeavePermitted(this);
		}

		public virtual void StartCommunication() { ui.StartThreads(); }
		public virtual void StopCommunication() { ui.StopThreads(); ui.actualMessage.Text = string.Empty; }
		public virtual bool ShowCOM { get { return false; } }

		/// <summary>
		/// Resizing is allowed only after ShowFullScreen has set the sizable layout.
		/// </summary>
		public bool IsResizeAllowed { get { return fullScreen; } }

		public virtual bool IsConfigNeeded
		{
			get { return true; }
			set { return; }
		}

		public virtual bool IsPeriodicLogNeeded { get { return false; } }
		public virtual bool IsConnectionNeeded { get { return true; } }
		public bool IsDeviceRefreshPermitted { get { return true; } }
		public virtual void DeviceConnected() { }
		#endregion

		protected readonly MainForm ui;
		protected bool fullScreen;

		protected virtual void ShowFullScreen()
		{
			ui.FadeOut();
			
			// The minimum size is set before maximizing so restoring the window cannot go below
			// 1080x760.
			ui.MinimumSize = new Size(1080,760);
			ui.FormBorderStyle = FormBorderStyle.Sizable;
			ui.WindowState = FormWindowState.Maximized;
			ui.logo.Visible = true;

			ui.main_container.BorderStyle = BorderStyle.None;
			ui.main_container.Location = new Point(202,9);
			ui.MainContentVisible = true;

			ui.StatusStrip.Visible = true;
			ui.content_startBottom.Visible = ui.content_startHeader.Visible = false;

			ui.itsButtonBox.Visible = true;

			// Layout runs before the flag and the fade-in so the form appears already arranged,
			// and the resize afterwards fits it to the maximized window.
			ui.SetLocationOfElements();
			fullScreen = true;
			ui.FadeIn();
			ui.PerformResize();
		}
	}
}
