/*
 * Carries a clash comment's old and new identifiers and bodies as event data, so a handler can
 * compare the before and after values through four read-write properties.
 */
using System;

using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashCommentEventArgs : EventArgs
    {
        double _OldID;
        double _NewID;
        string _OldBody;
        string _NewBody;

        /// <summary>
        /// Leaves both IDs at zero and both bodies null, so whoever raises the event must set each
        /// property after construction.
        /// </summary>
        public ClashCommentEventArgs()
        {
        }

        public double OldID
        {
            get { return _OldID; }
            set { _OldID = value; }
        }
        public double NewID
        {
            get { return _NewID; }
            set { _NewID = value; }
        }
        public string OldBody
        {
            get { return _OldBody; }
            set { _OldBody = value; }
        }
        public string NewBody
        {
            get { return _NewBody; }
            set { _NewBody = value; }
        }
    }
}
