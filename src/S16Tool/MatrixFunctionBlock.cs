namespace S16Tool {
    public class MatrixFunctionBlock : FunctionBlock {

        public MatrixFunctionBlock(string name, bool active) : base(name, active) {

        }

        /// <summary>
        /// Add the matrix ID first: AssignedTo must equal the name of a parameter already in the
        /// list, otherwise this throws.
        /// </summary>
        public override void AddParameter(MatrixElementParameter par) {
            string mix = par.AssignedTo;
            // check wether the given parameter name corresponds with an existing parameter:
            if (!this.parameterList.Exists(x => {
                return x.Name == mix;
            })) {
                throw new DeviceTreeException("matrix function does not contain an @\"mixid@\" element with a following name: " + mix);
            }

            // The parameter exists and can be added:
            this.parameterList.Add(par);
        }

        /// <summary>
        /// Add a matrix ID parameter
        /// </summary>
        public override void AddParameter(MatrixIdParameter par) {
            // IDs are added without checks, so they must come before the elements that name them.
            this.parameterList.Add(par);
        }

        /// <summary>
        /// A Matrix Function block does not accept any other parameters:
        /// </summary>
        public override void AddParameter<T>(GeneralParameter<T> par) {
            // Every other parameter kind is rejected.
            throw new DeviceTreeException("Matrix function block cannot accept non-matrix parameter: " + par.Name);
        }
    }
}
