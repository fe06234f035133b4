/*
 * Message-only exception thrown when correction data has the wrong length.
 */
using System;

namespace S16Tool
{
	public class CorrectionException : Exception
	{
		public CorrectionException(string message) : base(message)
		{
		}
	}
}
