/*
 * Float parameter whose min, max and default are checked by the limits base. It also carries a
 * digits count, which is stored as given without any check.
 */
namespace S16Tool {
    public sealed class FloatParameter : GeneralParameterWithLimits<float>
    {
        private readonly int itsDigits;
        
        public FloatParameter(string name, uint typeId, uint index, uint order, float defaultValue,
            float min, float max, int digits)
            : base(name, typeId, index, order, defaultValue, min, max)
        {
            itsDigits = digits;
        }

        public int Digits { get { return itsDigits; } }
    }
}
