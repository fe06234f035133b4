/*
 * Reads a parameter set just as ParametersRead does, with its own visitor dispatch and progress
 * text so the result can be handled as a verification.
 */
namespace UserRequests
{
    public sealed class VerifyParameters : ParametersRead 
  {
      public VerifyParameters(byte parsetIndex)
          : base(parsetIndex) 
    {
    }

      public override void Visit(S16Tool.UserRequestVisitor visitor)
      {
          visitor.Accept(this);
      }

      public override string InProgressMessage
      {
          get { return S16Tool.Strings.T("Verifying new parameters"); }
      }
  }
}
