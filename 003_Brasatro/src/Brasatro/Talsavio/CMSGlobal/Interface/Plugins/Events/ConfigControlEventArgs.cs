using System;

namespace Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events
{
	/// <summary>
	/// EventArgs that are used to pass information about a plugin programmed
	/// in the GUI for the ConfigControl class.
	/// </summary>
	public class ConfigControlEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ConfigControlEventArgs()
		{
		}
	}
}
