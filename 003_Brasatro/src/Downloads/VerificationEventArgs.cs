/*
 * Carries the result of a verification to event handlers: whether it passed and an exception
 * describing any failure.
 */
namespace Downloads
{
    using System;


#pragma warning disable 1591
    /// <summary>
    /// The fields can be written inside the assembly; Verified and Failure are read-only views of
    /// the same values.
    /// </summary>
    internal class VerificationEventArgs : EventArgs
    {
        internal bool IsVerified;
        internal Exception FailureCause;

        public VerificationEventArgs(bool isVerified, Exception failureCause)
        {
            this.IsVerified = isVerified;
            this.FailureCause = failureCause;
        }

        public bool Verified
        {
            get
            {
                return this.IsVerified;
            }
        }

        public Exception Failure
        {
            get
            {
                return this.FailureCause;
            }
        }
    }
#pragma warning restore 1591
}
