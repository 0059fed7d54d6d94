/*
 * Signals an event that carries no data beyond the EventArgs base.
 */
using System;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class ClashResultsCollectionEventArgs : EventArgs
    {
        public ClashResultsCollectionEventArgs()
        {

        }
    }
}
