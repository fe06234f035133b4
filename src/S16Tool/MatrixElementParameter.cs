/*
 * Base for matrix row and column parameters, adding the name of what each element is assigned to.
 */
namespace S16Tool
{
    public abstract class MatrixElementParameter : GeneralParameter<uint>
    {
        private readonly string itsAssignedTo;

        public MatrixElementParameter(string name, uint typeId, uint index, uint order, uint def, string assignedTo)
            : base(name, typeId, index, order, def)
        {
            itsAssignedTo = assignedTo;
        }

        public string AssignedTo { get { return itsAssignedTo; } }

        /// <summary>
        /// Passing this as a MatrixElementParameter selects the block's matrix element overload,
        /// which a plain FunctionBlock rejects with DeviceTreeException.
        /// </summary>
        public override void AddSelfToFunctionBlock(FunctionBlock functionBlock)
        {
            functionBlock.AddParameter(this);
        }
    }
}
