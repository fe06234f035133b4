/*
 * User mode for working through a EuroGateway: it sets up the device list with gateway address and
 * id settings, locks the device and gateway address lines while communication runs, and stops
 * communication after ten minutes without mouse movement. The inactivity timer starts when a
 * device connects and stops with communication. Validate hooks MouseMove on the form and each
 * child control recursively, and every move restarts the timer; Invalidate unhooks the handlers
 * and disposes the timer.
 */
using System;
using System.Windows.Forms;
using S16Tool;
using S16Tool.Lines;

namespace S16Tool
{
	internal sealed class EuroGatewayMode : UserMode
	{
		private const int INACTIVITY_INTERVAL_MINUTES = 10;
		/// <summary>
		/// Windows Forms timer, so Tick runs on the UI thread and may call StopCommunication
		/// directly.
		/// </summary>
		private Timer inactivityTimer;

		public EuroGatewayMode(MainForm form) : base(form)
		{
			ui.itsDeviceList = new DeviceListController(ui.itsDescriptorfactory, ui.srHmiAddress, ui.srHmiDeviceId);

			CreateStaticPages();
			ui.RefreshDevices();

			inactivityTimer = new Timer();
			inactivityTimer.Interval = 600_000; // 10 min => 600 s * 1000 = 600 000 milisec
			inactivityTimer.Tick += InactivityTimer_Tick;
		}

		protected override void CreateStaticPages()
		{
			ui.itsDeviceList.CreateUI(ui.itsConnectionPage, true, ui.MainButtonClicked, null,
				ui.ManuallyRefreshDevices);
		}

		public override void ControlStatus()
		{
			// Buttons and menu work only while running; the device and gateway address lines only
			// while stopped.
			ui.itsButtonBox.ButtonsEnabled = ui.menu.ButtonEnabled = ui.programState == Status.Running;
			var devices = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices");
			var egwIp = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("euroGatewayIp");
			egwIp.Enabled = devices.Enabled = ui.programState == Status.Stopped;
		}

		public override string ToString() => "EuroGateway mode";

		public override void DeviceConnected()
		{
			base.DeviceConnected();
			inactivityTimer.Start();
		}

		public override void StopCommunication()
		{
			base.StopCommunication();
			inactivityTimer.Stop();
		}

		public override void Validate()
		{
			base.Validate();
			// Only controls present at this point get the handler, starting from the form itself.
			SubscribeToEvents(ui);
		}

		public override void Invalidate()
		{
			base.Invalidate();
			UnsubscribeFromEvents(ui);
			inactivityTimer.Dispose();
		}

		private void SubscribeToEvents(Control control)
		{
			control.MouseMove += Control_MouseMove;
			foreach (Control child in control.Controls)
			{
				SubscribeToEvents(child);
			}
		}

		private void UnsubscribeFromEvents(Control control)
		{
			control.MouseMove -= Control_MouseMove;
			foreach (Control child in control.Controls)
			{
				UnsubscribeFromEvents(child);
			}
		}

		private void Control_MouseMove(object sender, MouseEventArgs e)
		{
			// Moves before a connection, or after the timer was stopped, do not start it.
			if (!inactivityTimer.Enabled)
			{
				return;
			}

			// Stop followed by Start restarts the full ten-minute interval.
			inactivityTimer.Stop();
			inactivityTimer.Start();
		}

		private void InactivityTimer_Tick(object sender, EventArgs e)
		{
			// Stopped first so no second Tick fires before StopCommunication completes.
			inactivityTimer.Stop();
			StopCommunication();
			MainForm.Information(Strings.T(
				"Communication has been stopped due to {0} minutes of user inactivity", INACTIVITY_INTERVAL_MINUTES));
		}
	}
}
