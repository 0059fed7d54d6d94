using System;

namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events
{
	/// <summary>
	/// EventArgs that are used to pass information about a plugin programmed
	/// in the GUI for the PluginControl class.
	/// </summary>
	public class PluginControlEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public PluginControlEventArgs()
		{
		}
	}
}
