/*
 * Holds a named true/false parameter, passing its index, order and default unchanged to the
 * general parameter base.
 */
namespace S16Tool
{
    public sealed class BoolParameter : GeneralParameter<bool>
    {
        public BoolParameter(string name, uint typeId, uint index, uint order, bool defaultValue)
            : base(name, typeId, index, order, defaultValue) { }
    }
}
