/*
 * Base for requests whose reply is text. The reply is decoded into Response. An empty reply is
 * recorded as an error instead, and Response then stays null.
 */
namespace UserRequests
{
    using S16Tool;
    using System.Collections.Generic;

    public abstract class TextBasedRequest : AtomicRequest
    {
        string response = null;

        protected TextBasedRequest(SubFunction subfunction)
            : base(subfunction)
        {
        }

        public string Response
        {
            get { return response; }
        }

        /// <summary>
        /// Sealed, so subclasses cannot replace this decoding or the empty-reply check.
        /// </summary>
        sealed protected override void ProcessIncomingData(List<byte> data)
        {
            if (data.Count == 0)
            {
                itsError = Strings.T("The text response is missing");
                return;
            }

            response = itsTextEncoding.GetString(data.ToArray());
        }
    }
}
