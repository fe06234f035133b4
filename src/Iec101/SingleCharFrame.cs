using System;

namespace Iec101
{
	/// <summary>
	///     Frame format for answers that only contain a single char
	/// </summary>
	internal class SingleCharFrame : Iec101Frame
	{
		public SingleCharFrame(byte linkAddress, byte[] receivedData) : base(linkAddress, receivedData)
		{
		}

		protected override void BuildHeader()
		{
			// Only received answers can have this format.
			throw new InvalidOperationException("SingleChar frame cannot be created as a transmit frame.");
		}

		protected override void BuildRx()
		{
			functionCode = 0;
			frameError = false;
		}
	}
}
