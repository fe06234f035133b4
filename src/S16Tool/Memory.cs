/*
 * Describes a memory area of the device by erasing time, page size, size, ID, name and whether
 * clearing is needed. All fields are fixed at construction. CreateById maps a ushort ID to a fresh
 * instance of the matching subclass, and each subclass passes its own constants.
 */
using System;

namespace S16Tool
{
    public abstract class Memory
    {
        private readonly int itsErasingTime;
        private readonly int itsPageSize;
        private readonly int itsSize;
        private readonly ushort itsId;
        private readonly string itsName;
        /// <summary>
        /// Set by each subclass: the two flash memories need clearing, while CPU memory and the TWI
        /// devices do not.
        /// </summary>
        private readonly bool itsClearNeeded;

        protected Memory(int erasingTime, int pageSize, int size, ushort id, string name, bool clearNeeded)
        {
            itsErasingTime = erasingTime;
            itsPageSize = pageSize;
            itsSize = size;
            itsId = id;
            itsName = name;
            itsClearNeeded = clearNeeded;
        }

        /// <summary>
        /// An unknown ID falls back to internal flash instead of failing, so callers always get a
        /// Memory. For example, ID 0x1234 yields an InternalFlash with ID 0x0004.
        /// </summary>
        public static Memory CreateById(ushort id)
        {
            switch (id)
            {
                case InternalFlash.ID:
                    return new InternalFlash();
                case ExternalFlash.ID:
                    return new ExternalFlash();
                case CpuMemory.ID:
                    return new CpuMemory();
                case CpuFram.ID:
                    return new CpuFram();
                case PsAdEeprom.ID:
                    return new PsAdEeprom();
                case HmiEeprom.ID:
                    return new HmiEeprom();
                case AsifEeprom.ID:
                    return new AsifEeprom();
                default:
                    return new InternalFlash();
            }
        }

        /// <summary>
        /// Creates a new InternalFlash on each access; no instance is shared.
        /// </summary>
        public static Memory FileSystemMemory
        {
            get
            {
                return new InternalFlash();
            }
        }

        public int ErasingTime
        {
            get
            {
                return itsErasingTime;
            }
        }

        public int PageSize
        {
            get
            {
                return itsPageSize;
            }
        }

        public int Size
        {
            get
            {
                return itsSize;
            }
        }

        public ushort Id
        {
            get
            {
                return itsId;
            }
        }

        public string Name
        {
            get
            {
                return itsName;
            }
        }

        public bool ClearNeeded
        {
            get
            {
                return itsClearNeeded;
            }
        }

    }
}
