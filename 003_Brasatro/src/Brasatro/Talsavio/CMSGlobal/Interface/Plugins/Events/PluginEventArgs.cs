/*
 * Event data for plugin events that adds no values beyond EventArgs.
 */
using System;

namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events
{
    public class PluginEventArgs : EventArgs
    {
        public PluginEventArgs()
        {

        }
    }
}
