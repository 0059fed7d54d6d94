/*
 * Event data for an error tied to a Process: the process and exception are stored unchecked as
 * passed and read back through properties, while Handled is the only value a receiver can change.
 */
using System;
using System.Diagnostics;

namespace Downloads
{
    internal class ProcessErrorEventArgs : EventArgs
    {
        internal Process process;
        internal Exception exception;
        /// <summary>
        /// Starts as true, so a handler that never sets Handled leaves the error marked as handled.
        /// </summary>
        internal bool handled = true;
        internal ProcessErrorEventArgs(Process process, Exception exception)
        {
            this.process = process;
            this.exception = exception;
        }
        public Process TargetProcess
        {
            get
            {
                return process;
            }
        }
        public Exception Exception
        {
            get
            {
                return exception;
            }
        }
        public bool Handled
        {
            get
            {
                return handled;
            }
            set
            {
                handled = value;
            }
        }
    }
}
