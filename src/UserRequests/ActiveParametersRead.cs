/*
 * Reads the parameter data of the device's active parameter set. When the parameter-set feature is
 * supported, it first queries the set count and the current index, then reads that set. Otherwise
 * it reads set 0 and reports a single set. If either sub-request fails, the request ends with
 * false and Data is left unset.
 */
namespace UserRequests
{
    public sealed class ActiveParametersRead : UserRequest
    {
        bool parsetFeatureSupported;

        public ActiveParametersRead(bool parsetFeatureSupported) 
        {
            this.parsetFeatureSupported = parsetFeatureSupported;

            // These defaults stand when the feature is off: one set, active index 0.
            ParsetCount = 1;
            ActiveParset = 0;
        }

        public byte ParsetCount { get; private set; }
        public byte ActiveParset { get; private set; }
        public byte[] Data { get; private set; }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Reading active parameters"); }
        }

        protected override bool PerformRequest()
        {
            if(parsetFeatureSupported)
            {
                var parsetInfoRead = new ParameterSetInfo();
                if(parsetInfoRead.ExecuteWithResult() == false)
                {
                    return false;
                }
                ParsetCount = parsetInfoRead.ParameterSetCount;
                ActiveParset = parsetInfoRead.CurrentParameterSet;
            }
            
            var paramsRequest = new ParametersRead(ActiveParset);
            if(paramsRequest.ExecuteWithResult() == false)
            {
                return false;
            }

            Data = paramsRequest.GetData();

            return true;
        }

    }
}
