/*
 * Carries one operation's state to event handlers: text fields, flags a handler may set, and
 * outcome values that only code in this assembly can write.
 */
using System;

namespace AppSupport
{
    internal class OperationEventArgs : EventArgs
    {
        #region Variables

        internal bool Done;

        internal bool Handled;

        internal bool Cancelled;

        internal Exception Failure;
        
        /// <summary>
        /// Static, so setting IsNotifying or IsVerbose on any instance changes it for every
        /// instance.
        /// </summary>
        internal static bool Notify = true;

        internal static bool Verbose = true;

        public string Title;

        public string Message;

        public string Detail;

        #endregion
        public bool IsDone => Done;

        public bool IsHandled
        {
            get => Handled;
            set => Handled = value;
        }

        public bool IsCancelled
        {
            get => Cancelled;
            set => Cancelled = value;
        }

        public Exception Error => Failure;

        public bool IsNotifying
        {
            get => Notify;
            set => Notify = value;
        }

        public bool IsVerbose
        {
            get => Verbose;
            set => Verbose = value;
        }
    }
}
