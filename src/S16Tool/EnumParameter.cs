/*
 * Parameter holding an unsigned number, with its default stored unchanged and no range check.
 */
namespace S16Tool
{
    public sealed class EnumParameter : GeneralParameter<uint>
    {
        public EnumParameter(string name, uint typeId, uint index, uint order, uint defaultValue)
            : base(name, typeId, index, order, defaultValue) { }
    }
}
