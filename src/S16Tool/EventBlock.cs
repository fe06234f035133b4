using System;
using System.Collections.Generic;

namespace S16Tool
{
    /// <summary>
    /// One block of device event records, as the EVENTS_READ answer lists it. The device keeps a
    /// block's records in external flash (memory id 0x0002) from 0x00F00000 + eventId * 0x8000,
    /// 16 bytes (one S16Event) a record, oldest first. The timestamp of the newest record is not
    /// needed to decode them.
    /// </summary>
    public class EventBlock
    {
        private const int EVENTS_BASE_ADDRESS = 0x00F00000;
        private const int BLOCK_SIZE = 0x8000;

        private readonly ushort itsEventId;
        private readonly int itsEventCount;
        private readonly List<S16Event> itsEvents = new List<S16Event>();

        public EventBlock(ushort eventId, int eventCount, int timestamp)
        {
            itsEventId = eventId;
            itsEventCount = eventCount;
        }

        public int Length
        {
            get { return itsEventCount * S16Event.LENGTH; }
        }

        public int StartAddress
        {
            get { return EVENTS_BASE_ADDRESS + itsEventId * BLOCK_SIZE; }
        }

        public Memory CurrentMemory
        {
            get { return new ExternalFlash(); }
        }

        public List<S16Event> Events
        {
            get { return itsEvents; }
        }

        /// <summary>
        /// Keeps the records of the bytes read; false if their length is not the block's or a
        /// record cannot be decoded.
        /// </summary>
        public bool SetBytes(byte[] data)
        {
            itsEvents.Clear();
            if (data == null || data.Length != Length)
            {
                return false;
            }
            try
            {
                for (int i = 0; i < data.Length; i += S16Event.LENGTH)
                {
                    byte[] record = new byte[S16Event.LENGTH];
                    Array.Copy(data, i, record, 0, S16Event.LENGTH);
                    itsEvents.Add(new S16Event(record));
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                itsEvents.Clear();
                return false;
            }
            return true;
        }
    }
}
