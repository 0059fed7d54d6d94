/*
 * An EventArgs subclass that adds no members, so it carries no data.
 */
using System;

namespace Brasatro.Talsavio.CMSGlobal.Events
{
    public class DataObjectCollectionEventArgs : EventArgs
    {
        public DataObjectCollectionEventArgs()
        {

        }
    }
}
