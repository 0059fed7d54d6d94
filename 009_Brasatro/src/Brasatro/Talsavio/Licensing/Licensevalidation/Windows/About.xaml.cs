/*
 * Backs an about dialog window: each constructor builds the XAML-defined controls through
 * InitializeComponent, and may first keep a license validation object or afterwards bind the
 * window to a license view model through DataContext. It also declares a property-change event,
 * re-raised by a helper with the window as sender, and a registration event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;
using Brasatro.Talsavio.Licensing.Licensevalidation.Properties;
using Brasatro.Talsavio.Licensing.Licensevalidation.Windows.ViewModel;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Windows
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        #region Private members
        private String _ProductName;
        private String _CopyRight;
        private String _CompanyName;
        private String _Version;
        private String _Description;
        private String _ContactInformation;
        private ImageSource _CompanyLogo;

        /// <summary>
        /// Backing store for the InternalLicenseValidation property, which reads and writes it with
        /// no checks.
        /// </summary>
        private Brasatro.Talsavio.Licensing.Licensevalidation.InternalLicenseValidation _LicenseValidation;
        #endregion

        #region Contructors
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the validator before InitializeComponent runs, so it is already set when the XAML
        /// content is built.
        /// </summary>
        public About(Brasatro.Talsavio.Licensing.Licensevalidation.InternalLicenseValidation _InternalLicenseValidation)
        {
            this.InternalLicenseValidation = _InternalLicenseValidation;
            InitializeComponent(); 

        }

        public About(LicenseObjectViewModel _LicObjViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so bindings declared in the XAML resolve against this
            // view model.
            DataContext = _LicObjViewModel;
        }

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        public event Events.AboutWindowHandler OnRegistrationClicked;

        #endregion

        #region Event Methods
        /// <summary>
        /// Re-raises a property change from another source with this window as sender, keeping only
        /// the property name.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(e.PropertyName));
        }

        #endregion

        #region public or Exposing Properties

        public Brasatro.Talsavio.Licensing.Licensevalidation.InternalLicenseValidation InternalLicenseValidation
        {
            get
            {
                return _LicenseValidation;
            }
            set
            {
                _LicenseValidation = value;
            }


        }

        #endregion
    }
}
