/*
 * Typed parameter base with an index, order and default value. AddSelfToFunctionBlock passes this
 * as a GeneralParameter<T>, so the block's generic overload appends it. Matrix kinds override that
 * call so that a more specific overload is chosen.
 */
namespace S16Tool
{
    public abstract class GeneralParameter<T> : Parameter
    {
        private readonly uint itsIndex;
        private readonly uint itsOrder;
        private readonly T itsDefault;

        public GeneralParameter(string name, uint typeId, uint index, uint order, T defaultValue)
            : base(name, typeId)
        {
            itsIndex = index;
            itsOrder = order;
            itsDefault = defaultValue;
        }

        public uint Index { get { return itsIndex; } }
        public uint Order { get { return itsOrder; } }
        public T Default { get { return itsDefault; } }

        public override void AddSelfToFunctionBlock(FunctionBlock functionBlock) {
            functionBlock.AddParameter(this);
        }
    }
}
