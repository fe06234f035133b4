/*
 * Switches the device to the parameter set at the given index. It sends that index as a one-byte
 * payload and names it in the progress message; for example, index 2 sends [0x02].
 */
using System.Collections.Generic;

namespace UserRequests
{
    public class ParameterSetActivate : SimpleResponseRequest
    {
        private byte parsetIndex; 

        public ParameterSetActivate(byte parsetIndex) 
          : base(SubFunction.PARAMETERSET_ACTIVATE) 
      {
            this.parsetIndex = parsetIndex;
      }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Activate parameterset: {0}", parsetIndex.ToString()); }
        }

        protected override List<byte> BuildPayload()
        {
            return new List<byte>
                {
                    parsetIndex
                };
        }
    
    }
}
