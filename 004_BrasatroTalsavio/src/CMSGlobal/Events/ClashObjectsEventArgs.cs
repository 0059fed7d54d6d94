/*
 * Passes a single file path string to event handlers; File stays null unless the sender sets it.
 */
using System;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashObjectsEventArgs : EventArgs
    {
        public ClashObjectsEventArgs()
        {

        }

        private string _File;
        public string File
        {
            get { return _File; }
            set { _File = value; }
        }
    }
}
