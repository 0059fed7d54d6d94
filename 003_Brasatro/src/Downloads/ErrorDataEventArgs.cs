/*
 * Event data pairing a string-keyed dictionary with an exception; both are stored unchecked, so
 * either may be null, and are read back through getter-only properties.
 */
using System;
using System.Collections.Generic;

namespace Downloads
{
    internal class ErrorDataEventArgs : EventArgs
    {
        /// <summary>
        /// The caller's dictionary reference is kept, so later changes to it show through
        /// Properties.
        /// </summary>
        internal Dictionary<string,string> properties;
        internal Exception exception;
        internal ErrorDataEventArgs(Dictionary<string,string> properties, Exception exception)
        {
            this.properties = properties;
            this.exception = exception;
        }
        public Dictionary<string,string> Properties
        {
            get
            {
                return properties;
            }
        }
        public Exception Exception
        {
            get
            {
                return exception;
            }
        }
    }
}
