using System;

namespace Brasatro.Talsavio.Licensing.Licensevalidation
{
    /// <summary>
    /// Thrown when no valid licence is loaded. The text is set as LicenseMessage and read by callers as Message.
    /// </summary>
    public class LicensingException : Exception
    {
        public string LicenseMessage { get; set; }

        public override string Message
        {
            get { return LicenseMessage ?? base.Message; }
        }
    }
}
