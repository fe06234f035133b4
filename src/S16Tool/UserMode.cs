/*
 * Shared behaviour for the non-factory modes: starting communication shows a connecting message
 * and starts the form's threads, leaving a page restores its device values, and a device
 * connection switches once to full screen with the whole menu shown and the parameter page opened.
 */
using System.Windows.Forms;
using S16Tool;
using S16Tool.Lines;

namespace S16Tool
{
	// Common abtract class for NON factory state device and user behaviour
	internal abstract class UserMode : NotStartMode
	{
		protected UserMode(MainForm _ui) : base(_ui)
		{
		}

		public override void Validate()
		{
			base.Validate();
		}

		protected virtual void CreateStaticPages()
		{
			ui.itsDeviceList.CreateUI(ui.itsConnectionPage, false, ui.MainButtonClicked, null, null);
		}

		public sealed override void StartCommunication()
		{
			ui.actualMessage.Text = Strings.T("Connecting...");
			ui.StartThreads();
		}

		public sealed override void LeavePage(FunctionPage page) => page.RestoreDeviceValue();

		public override void DeviceConnected() => ShowFullScreen();

		protected sealed override void ShowFullScreen()
		{
			// Repeated connections skip the menu setup while already in full screen.
			if (fullScreen)
			{
				return;
			}

			base.ShowFullScreen();
			var menuVisibility = new Resources.MenuVisibility
			{
				communication = true,
				deviceInformation = true,
				parameters = true,
				systemSettings = true,
				online = true,
				events = true,
				help = true,
				printLedTitles = true,
				backMenu = true
			};
			ui.menu.SetVisibilityOfMenuElements(menuVisibility);
			ui.menu.OpenMenuItem(ui.itsParamPage);
			ControlStatus();
		}
	}
}
