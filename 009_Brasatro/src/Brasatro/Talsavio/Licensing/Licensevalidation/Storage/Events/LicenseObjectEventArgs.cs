/*
 * Defines empty license object event data and a matching handler delegate type.
 */
using System;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage;


namespace Brasatro.Talsavio.Licensing.Licensevalidation.Storage.Events
{
	/// <summary>
	/// License Object Event Args.
	/// </summary>
	public class LicenseObjectEventArgs
    {
        public LicenseObjectEventArgs()
        {
        }
	}
}

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Storage.Events
{
    /// <summary>
    /// Handlers receive the sender and that data object.
    /// </summary>
    public delegate void LicenseObjectEventHandler(object sender, LicenseObjectEventArgs e);
}
