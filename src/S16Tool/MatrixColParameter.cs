/*
 * Matrix column entry that fixes order at 1 and default at 0, taking only name, type id, index and
 * assigned target.
 */
namespace S16Tool {
    public sealed class MatrixColParameter : MatrixElementParameter
    {
        private const uint FAKE_ORDER = 1;
        private const uint FAKE_DEFAULT = 0;

        public MatrixColParameter(string name, uint typeId, uint index, string assignedTo)
            : base(name, typeId, index, FAKE_ORDER, FAKE_DEFAULT, assignedTo) { }
    }
}
