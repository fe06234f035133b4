/*
 * Exception subclass with a message-only constructor, for EuroGateway failures.
 */
using System;

namespace EuroGateway
{
	public class EuroGatewayException : Exception
	{
		public EuroGatewayException(string message) : base(message)
		{
		}
	}
}
