/*
 * Sends the after-configuration cleanup sub-function and asks for 1800 ms on top of the usual
 * response timeout.
 */
using System;

namespace UserRequests
{
    sealed class CleanUpAfterConfig : AtomicRequest
    {

        public CleanUpAfterConfig()
            : base(SubFunction.AFTER_CONFIG_CLEANUP)
        {
        }

        protected override TimeSpan RequiredExtraTimeout
        {
            get { return TimeSpan.FromMilliseconds(1800); }
        }


    }
}
