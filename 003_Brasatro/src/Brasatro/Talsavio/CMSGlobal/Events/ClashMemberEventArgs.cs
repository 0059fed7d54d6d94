/*
 * Event data naming a clash member: a file string, the ClashObject itself and a name, each set
 * through a read-write property.
 */
using System;

using Brasatro.Talsavio.CMSGlobal.ClashReports;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashMemberEventArgs : EventArgs
    {
        string _file;
        ClashObject _member;
        string _name;

        /// <summary>
        /// All three fields stay null until the raiser assigns them.
        /// </summary>
        public ClashMemberEventArgs()
        {

        }

        public string File
        {
            get { return _file; }
            set { _file = value; }
        }

        public ClashObject Member
        {
            get { return _member; }
            set { _member = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
