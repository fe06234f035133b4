/*
 * Integer parameter whose limits are checked by the base, with a step size that must not exceed
 * max.
 */
namespace S16Tool {
    public sealed class IntParameter : GeneralParameterWithLimits<int>
    {
        private readonly uint itsStep;

        public IntParameter(string name, uint typeId, uint index, uint order, int defaultValue,
            int min, int max, uint step)
            : base(name, typeId, index, order, defaultValue, min, max)
        {
            // The unsigned step and the signed max are both widened to long for this comparison.
            // With max 10, step 11 throws and step 10 passes. With max -1, even step 0 throws,
            // since 0 > -1.
            if (step > max) {
                throw new DeviceTreeException(string.Format("Step cannot be more than max. step = {0}, max = {1}", step, max));
            }

            itsStep = step;
        }

        public uint Step { get { return itsStep; } }
    }
}
