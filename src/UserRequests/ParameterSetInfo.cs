/*
 * Queries how many parameter sets the device holds and which one is active. The first reply byte
 * is the count and the second is the current index, and both are read from GetData again on each
 * access.
 */
namespace UserRequests
{
    public class ParameterSetInfo : SimpleResponseRequest
    {

        public ParameterSetInfo() 
          : base(SubFunction.PARAMETERSET_INFO) 
      {
      }

        public byte ParameterSetCount
        {
            get { return GetData()[0]; }
        }

        public byte CurrentParameterSet
        {
            get { return GetData()[1]; }
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Reading parameterset info"); }
        }

    }
}
