/*
 * Adds a minimum and maximum to a typed parameter and rejects bad limits at construction, so every
 * instance has min below max and a default within them.
 */
namespace S16Tool
{
    using System;

    public abstract class GeneralParameterWithLimits<T> : GeneralParameter<T> where T : IComparable<T>
    {
        private readonly T itsMinValue;
        private readonly T itsMaxValue;

        public GeneralParameterWithLimits(string name, uint typeId, uint index, uint order, T def, T min, T max)
            : base(name, typeId, index, order, def)
        {
            // Equal limits also fail: with min 5 and max 5, CompareTo returns 0 and the
            // constructor throws.
            if (min.CompareTo(max) >= 0)
            {
                throw new DeviceTreeException(string.Format(
                    "Minimal value must be less than the maximal. min = {0}, max = {1}", min, max));
            }

            // Both ends are inclusive: with min 0 and max 10, a default of 0 or 10 passes and 11
            // throws.
            if (def.CompareTo(min) < 0 || def.CompareTo(max) > 0)
            {
                throw new DeviceTreeException(string.Format(
                    "Default value must be between minimum and maximum. min = {0}, max = {1}, default = {2}", min, max, def));
            }
            
            itsMinValue = min;
            itsMaxValue = max;
        }

        public T Min { get { return itsMinValue; } }
        public T Max { get { return itsMaxValue; } }
    }
}
