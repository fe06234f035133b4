/*
 * Asks the device to reset one counter and names that counter's index in the progress message.
 */
using System.Collections.Generic;


namespace UserRequests
{
    public sealed class CounterReset : AtomicRequest
    {
        byte itsCounterIndex;

        public CounterReset(byte counterIndex)
            : base(SubFunction.COUNTER_RESET)
        {
            itsCounterIndex = counterIndex;
        }

        public override void Visit(S16Tool.UserRequestVisitor visitor)
        {
            visitor.Accept(this);
        }

        public override string InProgressMessage
        {
            get { return S16Tool.Strings.T("Resetting counter ({0})", itsCounterIndex); }
        }

        /// <summary>
        /// The payload is exactly one byte, the counter index. For example, index 3 sends [0x03].
        /// </summary>
        protected override List<byte> BuildPayload()
        {
            return new List<byte>()
            {
                itsCounterIndex
            };
        }

    }
}
