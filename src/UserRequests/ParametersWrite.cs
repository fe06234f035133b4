/*
 * Sends one parameter set: the set index byte followed by the raw parameter bytes. It also turns
 * an error reply into message text.
 */
using System.Collections.Generic;
using S16Tool;

namespace UserRequests
{
	/// <summary>
	/// Load parameters to HP3
	/// </summary>
	public sealed class ParametersWrite : AtomicRequest
	{
		public ParametersWrite(byte parsetIndex, byte[] payLoad) : base(SubFunction.PARAMETERS_WRITE)
		{
			this.parsetIndex = parsetIndex;
			this.payLoad = payLoad;
		}

		public override void Visit(UserRequestVisitor visitor)
		{
			visitor.Accept(this);
		}
		
		public override string InProgressMessage
		{
			get
			{
				return Strings.T("Sending new parameters");
			}
		}

		protected override List<byte> BuildPayload()
		{
			List<byte> payload = new List<byte>{ parsetIndex };
			payload.AddRange(payLoad);
			return payload;
		}

		/// <summary>
		/// Error code 0x02 maps to a fixed message about the HMI lock. Any other code uses the
		/// device's reply text, decoded with itsTextEncoding, or a generic message when the reply
		/// is empty. itsError and itsPublicErrorMessage always receive the same text.
		/// </summary>
		protected override void ProcessErrorMessage(byte errorCode, List<byte> message)
		{
			#region IEC
			if (errorCode == 0x02)
			{
				itsPublicErrorMessage = itsError = Strings.T("Unable to set parameters: the session is locked by the HMI. Please quit the parameters menu!");
			} 
			#endregion
			#region NEW_COMM
			else if (message.Count > 0)
			{
				itsPublicErrorMessage = itsError = itsTextEncoding.GetString(message.ToArray());
			}
			else
			{
				itsPublicErrorMessage = itsError = Strings.T("Unable to set new device parameters");
			}
			#endregion
		}

		private byte parsetIndex;
		private readonly byte[] payLoad;
	}
}
