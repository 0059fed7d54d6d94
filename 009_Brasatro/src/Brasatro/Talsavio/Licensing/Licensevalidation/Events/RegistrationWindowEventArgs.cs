/*
 * Event data for a registration window that carries nothing beyond what EventArgs provides.
 */
using System;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage;


namespace Brasatro.Talsavio.Licensing.Licensevalidation.Events {
	/// <summary>
	/// Registration Window Event Args.
	/// </summary>
    public class RegistrationWindowEventArgs : EventArgs
    {


		public RegistrationWindowEventArgs()
        {
        }


    }
}
