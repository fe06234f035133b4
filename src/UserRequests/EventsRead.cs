/*
 * Reads the device event log. The reply starts with a block-count byte and three padding bytes,
 * followed by 8 bytes per block.
 */
using System;
using System.Collections.Generic;

namespace UserRequests
{
    sealed class EventsRead : AtomicRequest
    {
        public EventsRead()
            : base(SubFunction.EVENTS_READ)
        { }

        S16Tool.EventBlock[] eventBlocks;
        
        /// <summary>
        /// Returns null until a reply has been processed.
        /// </summary>
        public S16Tool.EventBlock[] GetEventBlocks()
        {
            return eventBlocks;
        }

        protected override void ProcessIncomingData(List<byte> data)
        {
            int counter = 0; //add padding 3 bytes left empty 
            byte nrOfBlocks = data[counter];
            counter += 4; //skip padding
            eventBlocks = new S16Tool.EventBlock[nrOfBlocks];

            // Each block is decoded as a 2-byte id, a 2-byte count and a 4-byte timestamp, in the
            // host's byte order. For example, 2 blocks need 4 + 2 × 8 = 20 bytes.
            for (int i = 0; i < nrOfBlocks; i++ )
            {
                byte[] dataArray = data.ToArray();
                ushort eventID = BitConverter.ToUInt16(dataArray, counter);
                counter += 2;
                int eventCount = BitConverter.ToUInt16(dataArray, counter);
                counter += 2;
                int timestamp = BitConverter.ToInt32(dataArray, counter);
                counter += 4;
                eventBlocks[i] = new S16Tool.EventBlock(eventID, eventCount, timestamp);
            }
        }
    }
}
