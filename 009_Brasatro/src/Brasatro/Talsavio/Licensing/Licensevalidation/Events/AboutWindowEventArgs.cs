using System;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage;


namespace Brasatro.Talsavio.Licensing.Licensevalidation.Events
{
	/// <summary>
	/// About Window Event Args.
	/// </summary>
	public class AboutWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Carries no data; raising the event is the whole signal to handlers.
        /// </summary>
        public AboutWindowEventArgs()
        {
        }

 
	}
}
