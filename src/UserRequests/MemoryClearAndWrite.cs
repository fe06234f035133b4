/*
 * Two-step write: it first clears data.Count bytes at startAddress in the target memory, then
 * writes the data there. The write runs only if the clear succeeded, and the request's result is
 * the write's result.
 */
using System;
using System.Collections.Generic;
using S16Tool;

namespace UserRequests
{
	internal sealed class MemoryClearAndWrite : UserRequest
	{
		public MemoryClearAndWrite(int startAddress, Memory targetMemory, List<byte> data)
		{
			this.startAddress  = startAddress;
			this.targetMemory  = targetMemory;
			this.data          = data;
		}
		
		public override string InProgressMessage
		{
			get
			{
				return Strings.T("Writing memory");
			}
		}

		protected override bool PerformRequest()
		{
			ClearMemory          clearMemory  = new ClearMemory(startAddress, data.Count, targetMemory);
			if (!clearMemory.ExecuteWithResult())
			{
				return false;
			}

			MemoryWrite          memoryWrite  = new MemoryWrite(startAddress, targetMemory, data);
			return memoryWrite.ExecuteWithResult();
		}
		
		private readonly int                 startAddress;
		private readonly Memory              targetMemory;
		private readonly List<byte>          data;
	}
}
