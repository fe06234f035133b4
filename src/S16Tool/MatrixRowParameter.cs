/*
 * Matrix row entry that passes every value, including order and default, straight to the matrix
 * element base.
 */
namespace S16Tool {
    public sealed class MatrixRowParameter : MatrixElementParameter
    {
        public MatrixRowParameter(string name, uint typeId, uint index, uint order, uint defaultValue, string assignedTo)
            : base(name, typeId, index, order, defaultValue, assignedTo) { }
    }
}
