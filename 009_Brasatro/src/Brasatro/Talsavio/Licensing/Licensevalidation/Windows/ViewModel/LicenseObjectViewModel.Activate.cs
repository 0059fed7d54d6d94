namespace Brasatro.Talsavio.Licensing.Licensevalidation.Windows.ViewModel
{
    public partial class LicenseObjectViewModel
    {
        /// <summary>
        /// Activation needs a valid contact e-mail and the company and contact names.
        /// </summary>
        public bool ActivateEnabled
        {
            get
            {
                return IsEmailValid && !string.IsNullOrEmpty(CompanyName) && !string.IsNullOrEmpty(CompanyContactName);
            }
        }
    }
}
