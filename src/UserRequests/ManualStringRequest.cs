/*
 * Sends a sub-function byte chosen by the caller as a raw request and keeps the reply as text.
 */
using S16Tool;
using System;
using System.Collections.Generic;

namespace UserRequests
{
    public sealed class ManualStringRequest : AtomicRequest
    {

        string response = String.Empty;

        public ManualStringRequest(byte subfunction)  : base((SubFunction)subfunction)
        {}

        public string GetResponse()
        {
            return response;
        }

        public override void Visit(UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Sending manual request"); }
        }

        sealed protected override void ProcessIncomingData(List<byte> data)
        {
            // Each line feed is converted to the platform newline. The response stays empty until
            // a reply is processed, and an empty reply yields an empty string.
            string responseText = itsTextEncoding.GetString(data.ToArray());
            response = responseText.Replace("\n", Environment.NewLine);
        } 
    }
}
