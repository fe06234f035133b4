/*
 * Writes device settings and then restarts the device. Because of the short-circuit &&, the
 * restart runs only if the settings write succeeded.
 */
using S16Tool;

namespace UserRequests
{
	/// <summary>
	/// Writes settings. Restart is needed for applying the new settings. 
	/// </summary>
	public sealed class WriteSettingsAndRestart : UserRequest
	{
		public WriteSettingsAndRestart(byte[] payload)
		{
			settingsRequest = new SettingsWrite(payload);
			restartRequest = new RestartDevice();
		}

		public override string InProgressMessage
		{
			get
			{
				return Strings.T("Sending new device settings");
			}
		}

		public override bool IsBackgroundRequest
		{
			get
			{
				return backgroundRequest;
			}
		}

		/// <summary>
		/// After the visitor has accepted it, the request reports itself as a background request
		/// through IsBackgroundRequest.
		/// </summary>
		public override void Visit(UserRequestVisitor visitor)
		{
			visitor.Accept(this);
			backgroundRequest = true;
		}

		protected override bool PerformRequest()
		{
			return settingsRequest.ExecuteWithResult() && restartRequest.ExecuteWithResult();
		}

		private bool backgroundRequest = false;
		private readonly SettingsWrite settingsRequest;
		private readonly RestartDevice restartRequest;
	}
}
