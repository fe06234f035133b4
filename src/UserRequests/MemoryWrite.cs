/*
 * Builds the memory-write payload in this order: the 4-byte start address, a 16-bit byte count,
 * the memory id and then the data. Each number is in host byte order from BitConverter.
 */
using System;
using System.Collections.Generic;
using S16Tool;

namespace UserRequests
{
	internal sealed class MemoryWrite : AtomicRequest
	{
		public MemoryWrite(int startAddress, Memory targetMemory, List<byte> data) : base(SubFunction.MEMORY_WRITE)
		{
			this.startAddress  = startAddress;
			this.targetMemory  = targetMemory;
			dataToWrite        = data;
		}

		protected override List<byte> BuildPayload()
		{
			List<byte> payload = new List<byte>();
			payload.AddRange(BitConverter.GetBytes(startAddress));
			// The count is sent as 16 bits, cast from the list's length.
			payload.AddRange(BitConverter.GetBytes((short)dataToWrite.Count));
			payload.AddRange(BitConverter.GetBytes(targetMemory.Id));
			payload.AddRange(dataToWrite.ToArray());
			return payload;
		}
		
		private readonly int startAddress;
		private readonly Memory targetMemory;
		private readonly List<byte> dataToWrite;
	}
}
