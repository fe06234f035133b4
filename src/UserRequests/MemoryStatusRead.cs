/*
 * Reads the status byte of one memory, sending only that memory's id as the payload.
 */
using System;
using System.Collections.Generic;

namespace UserRequests
{
    sealed class MemoryStatusRead : AtomicRequest
    {
        readonly S16Tool.Memory targetMemory;

        /// <summary>
        /// 0xFF until a reply has been processed.
        /// </summary>
        byte status = 0xFF;

        public MemoryStatusRead(S16Tool.Memory targetMemory) 
            : base (SubFunction.MEMORY_STATUS_READ)
        {
            this.targetMemory = targetMemory;
        }

        public byte Status
        {
            get { return status; }
        }

        protected override void ProcessIncomingData(List<byte> data)
        {
            // The status is the third reply byte, so a reply shorter than three bytes throws.
            status = data[2];
        }

        protected override List<byte> BuildPayload()
        {
            var buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes(targetMemory.Id));
            return buffer;
        }
    }
}
