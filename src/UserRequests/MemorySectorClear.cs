/*
 * Sends the sector-clear sub-function for one address in one memory. The payload is the 4-byte
 * address followed by the memory id, both in host byte order. It exposes no result from the reply.
 */
using System;
using System.Collections.Generic;

namespace UserRequests
{
    sealed class MemorySectorClear : AtomicRequest
    {
        readonly int address;
        readonly S16Tool.Memory targetMemory;

        public MemorySectorClear(int address, S16Tool.Memory targetMemory) 
            : base(SubFunction.MEMORY_SECTOR_CLEAR)
        {
            this.address = address;
            this.targetMemory = targetMemory;
        }

        protected override List<byte> BuildPayload()
        {
            var buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(address));
            buffer.AddRange(BitConverter.GetBytes(targetMemory.Id));
            return buffer;
        }

    }
}
