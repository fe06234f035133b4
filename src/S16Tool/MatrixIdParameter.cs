/*
 * Matrix id parameter whose index, order and default are fixed constants, so only name and type id
 * vary.
 */
namespace S16Tool
{
    public sealed class MatrixIdParameter : GeneralParameter<byte>
    {
        private const uint FAKE_INDEX = 0;
        private const uint FAKE_ORDER = 1;
        private const byte FAKE_DEFAULT = 0;

        public MatrixIdParameter(string name, uint typeId) : base(name, typeId, FAKE_INDEX, FAKE_ORDER, FAKE_DEFAULT) { }

        /// <summary>
        /// Routes to the block's matrix id overload, which a plain FunctionBlock rejects with
        /// DeviceTreeException.
        /// </summary>
        public override void AddSelfToFunctionBlock(FunctionBlock functionBlock)
        {
            functionBlock.AddParameter(this);
        }
    }
}
