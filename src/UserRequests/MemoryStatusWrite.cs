using System;
using System.Collections.Generic;
using S16Tool;

namespace UserRequests
{
	internal sealed class MemoryStatusWrite : AtomicRequest
	{
		public MemoryStatusWrite(Memory targetMemory) : base(SubFunction.MEMORY_STATUS_WRITE)
		{
			this.targetMemory  = targetMemory;
		}

		protected override List<byte> BuildPayload()
		{
			List<byte> payload = new List<byte>();
			// The memory id comes first, in host byte order from BitConverter, followed by a
			// single zero flag byte.
			payload.AddRange(BitConverter.GetBytes(targetMemory.Id));
			payload.Add(0x00); // flagSet
			return payload;
		}
		
		private readonly Memory targetMemory;
	}
}
