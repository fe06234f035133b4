/*
 * Requests a checksum of a memory range. The payload is the 4-byte start address, the 2-byte byte
 * count and the memory id, each in host byte order. The first four reply bytes become
 * SegmentChecksum.
 */
using System;
using System.Collections.Generic;

namespace UserRequests
{
    sealed class MemoryChecksum : AtomicRequest
    {
        readonly int startAddress;
        /// <summary>
        /// Because this is a short, one request covers at most 32767 bytes.
        /// </summary>
        readonly short numberOfBytes;
        readonly S16Tool.Memory targetMemory;

        /// <summary>
        /// Zero until a reply has been processed.
        /// </summary>
        uint segmentChk;

        public MemoryChecksum(int startAddress, short numberOfBytes, S16Tool.Memory targetMemory) 
            : base (SubFunction.MEMORY_CHECKSUM)
        {
            this.startAddress = startAddress;
            this.numberOfBytes = numberOfBytes;
            this.targetMemory = targetMemory;
        }

        public uint SegmentChecksum
        {
            get { return segmentChk; }
        }

        protected override void ProcessIncomingData(List<byte> data)
        {
            segmentChk = BitConverter.ToUInt32(data.ToArray(), 0);
        }

        protected override List<byte> BuildPayload()
        {
            var buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(startAddress));
            buffer.AddRange(BitConverter.GetBytes(numberOfBytes));
            buffer.AddRange(BitConverter.GetBytes(targetMemory.Id));
            return buffer;
        }
    }
}
