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
