using System.Collections.Generic;

namespace UserRequests
{
	/// <summary>
	/// Writes settings. Restart is needed for applying the new settings. 
	/// </summary>
	public sealed class SettingsWrite : AtomicRequest
	{
		public SettingsWrite(byte[] payLoad) : base(SubFunction.SETTINGS_WRITE)
		{
			this.payLoad = payLoad;
		}

		protected override List<byte> BuildPayload()
		{
			List<byte> payload = new List<byte>();
			payload.AddRange(payLoad);
			return payload;
		}

		private readonly byte[] payLoad;
	}
}
