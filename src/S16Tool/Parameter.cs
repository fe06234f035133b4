/*
 * Root of the parameter types. Every parameter has a name and a type id, and each kind decides
 * through AddSelfToFunctionBlock which block overload receives it.
 */
namespace S16Tool {
    public abstract class Parameter : Node
    {
        private readonly string itsName;
        private readonly uint itsTypeId;
        
        public abstract void AddSelfToFunctionBlock(FunctionBlock functionBlock);

        public Parameter(string name, uint typeId) {
            itsName = name;
            itsTypeId = typeId;
        }

        public string Name { get { return itsName; } }
        public uint TypeId { get { return itsTypeId; } }
    }
}
