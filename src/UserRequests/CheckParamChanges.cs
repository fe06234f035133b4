/*
 * Reads a parameter set exactly as ParametersRead does. It differs only in its visitor dispatch
 * and progress text, so the visitor can handle a change check on its own.
 */
namespace UserRequests
{

    public sealed class CheckParamChanges : ParametersRead
    {
        public CheckParamChanges(byte parsetIndex)
            : base(parsetIndex)
        {

        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Checking parameter changes on HMI"); }
        }
    }
}
