/*
 * Passes one visibility flag to handlers; IsVisible is false unless the sender sets it true.
 */
using System;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ControlEventArgs : EventArgs
    {
        public ControlEventArgs()
        {

        }

        private bool _IsVisible;
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { _IsVisible = value; }
        }
    }
}
