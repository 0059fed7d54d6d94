using System.Windows;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;
using Brasatro.Talsavio.Licensing.Licensevalidation.Windows.ViewModel;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Windows
{
    /// <summary>
    /// Interaction logic for Registration.xaml: the view model's licence requests and loaded keys are raised
    /// again as this window's events.
    /// </summary>
    public partial class Registration : Window
    {
        private readonly LicenseObjectViewModel _oViewModel;
        private string _sReason;

        /// <summary>
        /// Registers against the add-in's licence; a key entered here is saved to the licence store.
        /// </summary>
        public Registration() : this(InitializeLicense.License)
        {
            OnLicenseRequested += InitializeLicense.SaveEnteredLicense;
            OnLicenseLoaded += InitializeLicense.SaveEnteredLicense;
        }

        public Registration(ApplicationFeatures _afFeature) : this()
        {
            _oViewModel.InternalLicenseValidation.ActiveFeature = _afFeature;
        }

        public Registration(InternalLicenseValidation _InternalLicenseValidation) : this(new LicenseObjectViewModel())
        {
            InternalLicenseValidation = _InternalLicenseValidation;
        }

        public Registration(InternalLicenseValidation _InternalLicenseValidation, string _sTitle, string _sWebPageId)
            : this(new LicenseObjectViewModel(_InternalLicenseValidation, _sTitle, _sWebPageId))
        {
            InternalLicenseValidation = _InternalLicenseValidation;
        }

        public Registration(LicenseObjectViewModel _LicObjViewModel)
        {
            InitializeComponent();
            _oViewModel = _LicObjViewModel;
            _oViewModel.OnLicenseRequested += (sender, e) => OnLicenseRequested?.Invoke(sender, e);
            _oViewModel.OnLicenseLoaded += (sender, e) => OnLicenseLoaded?.Invoke(sender, e);
            DataContext = _oViewModel;
        }

        public event LicenseEventHandler OnLicenseRequested;

        public event LicenseEventHandler OnLicenseLoaded;

        public InternalLicenseValidation InternalLicenseValidation
        {
            set { _oViewModel.InternalLicenseValidation = value; }
        }

        public string Reason
        {
            get { return _sReason; }
            set { _sReason = value; }
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Closing reports the view model's result to a modal caller; a window shown without a dialog just closes.
            try
            {
                DialogResult = _oViewModel.DialogResult;
            }
            catch (System.InvalidOperationException)
            {
                Close();
            }
        }
    }
}
