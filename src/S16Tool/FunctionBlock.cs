/*
 * A named block that keeps its parameters in insertion order. Parameters add themselves through
 * AddSelfToFunctionBlock, and overload resolution picks which method here receives them.
 */
namespace S16Tool {
    using System.Collections.Generic;

    public class FunctionBlock : Node
    {
        private readonly string itsName;
        private readonly bool itsActive;
        /// <summary>
        /// Protected so that a derived block overriding the matrix overloads can store those
        /// parameters in the same list.
        /// </summary>
        protected readonly List<Parameter> parameterList = new List<Parameter>();
        
        public FunctionBlock(string name, bool active)
        {
            itsName = name;
            itsActive = active;
        }

        public string Name { get { return itsName; } }
        public bool Active { get { return itsActive; } }
        /// <summary>
        /// Returns a copy, so the list changes only through AddParameter.
        /// </summary>
        public Parameter[] Parameters { get { return parameterList.ToArray(); } }

        /// <summary>
        /// General parameters are appended as given. Matrix element and matrix id parameters reach
        /// the two overloads below instead, which throw unless a derived block overrides them.
        /// </summary>
        public virtual void AddParameter<T>(GeneralParameter<T> par)
        {
            parameterList.Add(par);
        }

        public virtual void AddParameter(MatrixElementParameter par)
        {
            throw new DeviceTreeException("General function block cannot have matrix element: " + par.Name);
        }

        public virtual void AddParameter(MatrixIdParameter par)
        {
            throw new DeviceTreeException("General function block cannot have matrix id: " + par.Name);
        }
    }
}
