/*
 * Backs a license registration and about window. It exposes bindable text, visibility and command
 * properties, most of them worked out from an InternalLicenseValidation object and its
 * LicenseObjects store. Setting InternalLicenseValidation loads the stored records and picks the
 * record to edit. It also seeds the server address and the company and contact fields, and most
 * getters then read that validation object. ActivateCommand picks one of three paths: ask
 * subscribers for a license, query a license server, or pass a typed key on through
 * OnLicenseLoaded. The server address lives in one UriBuilder shared by LicenseServer,
 * LicenseServerPort, IsSecureServer and the commands. Changes are announced with PropertyChanged,
 * often with an empty name so that every binding refreshes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;
using Brasatro.Talsavio.Licensing.Licensevalidation.Storage;
using Brasatro.Talsavio.Licensing.Licensevalidation.Windows.Commands;
using Forms = System.Windows.Forms;

namespace Brasatro.Talsavio.Licensing.Licensevalidation.Windows.ViewModel
{
    public partial class LicenseObjectViewModel : INotifyPropertyChanged
    {
        #region Construction
        /// <summary>
        /// Fills the labels from resources and points the server at localhost port 80 through
        /// SetDefaultLicenseServer. No validation object is set here, so getters that read it
        /// (Reason, Message, MachineCode and others) throw until one is assigned.
        /// </summary>
        public LicenseObjectViewModel()
        {
            _oLicenseServerUri = new UriBuilder();
            _sCaption = string.Empty;
            _sCopyright = string.Empty;
            _sActivationLabel = Properties.Resource.APP_ACTIVATE;
            _sCancelLabel = Properties.Resource.APP_CLOSE;
            _sMachineCodeLabel = Properties.Resource.LICENSE_MACHINECODE_LABEL;
            _sLicenseUsageLabel = Properties.Resource.LICENSE_USAGE_LABEL;
            _sCompanyName = string.Empty;
            _sCompanyContactName = string.Empty;
            _sCompanyContactEmail = string.Empty;

            // This replaces the UriBuilder created above with a localhost one whose port is set
            // explicitly to 80.
            SetDefaultLicenseServer();
            // An empty property name tells WPF bindings that every property may have changed.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Assigns InternalLicenseValidation through its property first, so the store is loaded and
        /// the edited record, server address and contact fields are seeded before the remaining
        /// plain properties are set.
        /// </summary>
        public LicenseObjectViewModel(InternalLicenseValidation _InternalLicenseValidation, string sEndUserAgreement, string sCaption, string sCopyright, string _sVersion, string sRegTitle, string sWebPageID, ImageSource bmpLogo)
        {
            _oLicenseServerUri = new UriBuilder();
            _sCaption = string.Empty;
            _sCopyright = string.Empty;
            _sActivationLabel = Properties.Resource.APP_ACTIVATE;
            _sCancelLabel = Properties.Resource.APP_CLOSE;
            _sMachineCodeLabel = Properties.Resource.LICENSE_MACHINECODE_LABEL;
            _sLicenseUsageLabel = Properties.Resource.LICENSE_USAGE_LABEL;
            _sCompanyName = string.Empty;
            _sCompanyContactName = string.Empty;
            _sCompanyContactEmail = string.Empty;

            InternalLicenseValidation = _InternalLicenseValidation;
            ELUA = sEndUserAgreement;
            Caption = sCaption;
            Copyright = sCopyright;
            // In this constructor the name _sVersion means the parameter, which hides the field.
            // The line stores the value through Version into the field; the outer assignment only
            // writes the parameter back to itself.
            _sVersion = Version = _sVersion;
            Title = sRegTitle;
            WebPageID = sWebPageID;
            Logo = bmpLogo;

            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Stores the validation object straight into the field and skips the property setter. No
        /// Load happens, and _oLicenseStorage, _oLicenseObject and the stored company defaults stay
        /// unset for members that read them.
        /// </summary>
        public LicenseObjectViewModel(InternalLicenseValidation _InternalLicenseValidation, string _sTitle, string _sWebPageId)
        {
            _oLicenseServerUri = new UriBuilder();
            _sCaption = string.Empty;
            _sCopyright = string.Empty;
            _sActivationLabel = Properties.Resource.APP_ACTIVATE;
            _sCancelLabel = Properties.Resource.APP_CLOSE;
            _sMachineCodeLabel = Properties.Resource.LICENSE_MACHINECODE_LABEL;
            _sLicenseUsageLabel = Properties.Resource.LICENSE_USAGE_LABEL;
            _sCompanyName = string.Empty;
            _sCompanyContactName = string.Empty;
            _sCompanyContactEmail = string.Empty;

            Title = _sTitle;
            _oInternalLicenseValidation = _InternalLicenseValidation;
            OnPropertyChanged(string.Empty);
        }
        #endregion

        #region Events
        /// <summary>
        /// OnLicenseRequested is raised by DoActivate when no key is entered and the host equals
        /// the default-server resource. Afterwards the validation object's LicenseCode is inspected
        /// to see whether a license arrived. OnLicenseLoaded carries the key and server URL on the
        /// other two activation paths.
        /// </summary>
        public event LicenseEventHandler OnLicenseRequested;
        public event LicenseEventHandler OnLicenseLoaded;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any exception from a handler is swallowed, so a failing binding cannot stop the setter
        /// or command that raised the notification.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
                catch
                {
                }
            }
        }
        #endregion

        #region Interface
        #region Commands
        /// <summary>
        /// Each command is built on first read and then cached, so any flag given to its handler is
        /// fixed at that moment.
        /// </summary>
        ICommand _icmdBrowse;
        ICommand _icmdActivate;
        ICommand _icmdPurchase;
        ICommand _icmdClose;
        ICommand _icmdReset;
        ICommand _icmdRegister;
        /// <summary>
        /// Holds the ActivateEnabled value that the cached Activate command was built with, so a
        /// change can be spotted and the command rebuilt.
        /// </summary>
        bool _bOldIsLicenseServerEnabled;

        public ICommand RegisterCommand
        {
            get
            {
                // Built once, with the flag set to true like Browse, Purchase and Cancel.
                return _icmdRegister ?? (_icmdRegister = new RegistrationWindowCommandHandler(this.DoRegister, true));
            }
        }

        private void DoRegister()
        {
            // The add-in's registration window: the key entered there is saved to the facade's store, and its closing
            // raises OnRegistrationWindowClosed.
            CMSClashlicensing.InitializeLicense.ShowRegisterWindow(false).ShowDialog();
        }

        public ICommand BrowseCommand
        {
            get
            {
                return _icmdBrowse ?? (_icmdBrowse = new RegistrationWindowCommandHandler(this.DoBrowse, true));
            }
        }

        /// <summary>
        /// Lets the user pick a license file. The first line of that file becomes LicenseCode,
        /// whose setter pushes it into the validation object. FileName stays empty when the dialog
        /// is cancelled, so the check below decides without looking at Response.
        /// </summary>
        private void DoBrowse()
        {
            Forms.OpenFileDialog OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog.AddExtension = true;
            OpenFileDialog.DefaultExt = Properties.Resource.APP_LICENSE_FILE_IDENTIFIER;
            OpenFileDialog.Filter = Properties.Resource.BROWSE_FILE_FILTER;
            Forms.DialogResult Response = OpenFileDialog.ShowDialog();

            if (OpenFileDialog.FileName != "")
            {
                using (StreamReader sr = new StreamReader(OpenFileDialog.FileName))
                {
                    // Only the first line is read. For an empty file ReadLine returns null, and
                    // that null is what gets assigned.
                    LicenseCode = sr.ReadLine();
                }
            }
        }

        /// <summary>
        /// The handler takes its enabled flag only when it is built, so the cached command is
        /// dropped whenever ActivateEnabled differs from the remembered value. Example: the first
        /// read sees false and builds a disabled command; a later read sees true, clears the cache
        /// and builds an enabled one.
        /// </summary>
        public ICommand ActivateCommand
        {
            get
            {
                if (_bOldIsLicenseServerEnabled != this.ActivateEnabled)
                {
                    _bOldIsLicenseServerEnabled = this.ActivateEnabled;
                    _icmdActivate = null;
                }
                return _icmdActivate ?? (_icmdActivate = new RegistrationWindowCommandHandler(this.DoActivate, this._bOldIsLicenseServerEnabled));
            }
        }
        
        /// <summary>
        /// Runs one of three paths: a license request when no key is entered and the host is the
        /// default server, a server query when no key is entered and the host is another one, and
        /// local activation when a key exists. Every path, even one that threw, ends by disabling
        /// the server field and refreshing all bindings.
        /// </summary>
        private void DoActivate()
        {
            try
            {
                if (string.IsNullOrEmpty(this.LicenseCode) && this._oLicenseServerUri.Host == Properties.Resource.DEFAULT_LICENSE_SERVER_URL)
                {
                    if (OnLicenseRequested != null)
                    {
                        // The edited record is added to the store's collection before the event is
                        // raised, so handlers find it among args.LicenseObjects.
                        _oInternalLicenseValidation.LicenseObjects.LicenseObjectCollection.Add(_oLicenseObject);
                        LicenseEventsArgs args = new LicenseEventsArgs();
                        args.CompanyContactEmail = CompanyContactEmail;
                        args.CompanyContactName = CompanyContactName;
                        args.CompanyName = CompanyName;
                        args.MachineCode = MachineCode;
                        args.LicenseObjects = _oInternalLicenseValidation.LicenseObjects;
                        // A handler exception is shown to the user, and the code still goes on to
                        // check whether a license code was produced.
                        try
                        {
                            OnLicenseRequested(this, args);
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                        }

                        // If the validation object still holds the no-key identifier after the
                        // handlers run, the request is treated as failed and a warning is shown
                        // instead of switching the close button.
                        if (_oInternalLicenseValidation.LicenseCode == Properties.Resource.ACTIVATION_NO_LICENSE_KEY_ID)
                        {
                            Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(Properties.Resource.UNABLE_TO_ACTIVATE_PROMPT + Environment.NewLine +
                                Properties.Resource.UNABLE_TO_ACTIVATE_REQUEST_ACCESS_PROMPT, Properties.Resource.UNABLE_TO_ACTIVATE, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Exclamation);
                        }
                        else
                        {
                            // These fields are written directly, without their notifications. The
                            // OnPropertyChanged(string.Empty) at the end of this method is what
                            // publishes them.
                            _bCancelButtonIsCancel = true;
                            _sCancelLabel = Properties.Resource.APP_CLOSE;
                        }
                    }
                }
                else if (string.IsNullOrEmpty(this.LicenseCode))
                {
                    //Try to Active remote online activation
                    //Validate the license key on the server
                    //Save the license server for future activations
                    _oInternalLicenseValidation.LicenseServiceURL = _oLicenseServerUri.Uri.AbsoluteUri;
                    // The full absolute URI (scheme, host, port and path) is what gets compared
                    // with the store default, persisted and then queried.
                    _oLicenseObject.LicenseServer = _oLicenseServerUri.Uri.AbsoluteUri;

                    // The store is saved only when the default server actually changes, so
                    // repeated activations against the same server do not rewrite it.
                    if(_oLicenseStorage.DefaultLicenseServer != _oLicenseObject.LicenseServer)
                    {
                        _oLicenseStorage.DefaultLicenseServer = _oLicenseObject.LicenseServer;
                        _oLicenseStorage.Save<LicenseObject>();
                    }

                    // ConnectToLicenseServer returns the web-service reply, or an empty string on
                    // failure. Assigning it through LicenseCode also refreshes the company fields
                    // from user data when the value differs.
                    LicenseCode = ConnectToLicenseServer(_oLicenseObject.LicenseServer);

                    // The close button switches to a cancel-style Close only when a subscriber
                    // exists to receive the key.
                    if (OnLicenseLoaded != null)
                    {
                        LicenseEventsArgs oLicenseEventsArgs = new LicenseEventsArgs();
                        oLicenseEventsArgs.CompanyContactEmail = CompanyContactEmail;
                        oLicenseEventsArgs.CompanyContactName = CompanyContactName;
                        oLicenseEventsArgs.CompanyName = CompanyName;
                        oLicenseEventsArgs.LicenseCode = LicenseCode;
                        oLicenseEventsArgs.LicenseServerURL = _oLicenseObject.LicenseServer;
                        oLicenseEventsArgs.MachineCode = MachineCode;
                        oLicenseEventsArgs.LicenseObjects = _oInternalLicenseValidation.LicenseObjects;

                        this.OnLicenseLoaded(this, oLicenseEventsArgs);
                        _bCancelButtonIsCancel = true;
                        _sCancelLabel = Properties.Resource.APP_CLOSE;
                    }
                }
                else
                {
                    if (OnLicenseLoaded != null)
                    {
                        LicenseEventsArgs oLicenseEventsArgs = new LicenseEventsArgs();
                        oLicenseEventsArgs.CompanyContactEmail = CompanyContactEmail;
                        oLicenseEventsArgs.CompanyContactName = CompanyContactName;
                        oLicenseEventsArgs.CompanyName = CompanyName;
                        oLicenseEventsArgs.LicenseCode = LicenseCode;
                        // This path never touched the record's server, so the URL comes straight
                        // from the UriBuilder.
                        oLicenseEventsArgs.LicenseServerURL = this._oLicenseServerUri.Uri.AbsoluteUri;
                        oLicenseEventsArgs.LicenseObjects = _oInternalLicenseValidation.LicenseObjects;

                        //Local activation
                        OnLicenseLoaded(this, oLicenseEventsArgs);
                        _bCancelButtonIsCancel = true;
                        _sCancelLabel = Properties.Resource.APP_CLOSE;
                    }
                }
            }
            catch
            {
            }
            // The field is written directly, so the setter's notifications are skipped. The getter
            // also returns true whenever LicenseCode is empty, so this false takes effect only
            // while a key is present.
            _bIsLicenseServerEnabled = false;//Because we are validating licenses, it does not seem to make sense to continue to allow the user to do it because the request has been handled
            // This is the only notification for the cancel flag, the labels and
            // IsLicenseCodeEnabled changed during activation. It runs even after an exception was
            // swallowed above.
            this.OnPropertyChanged(string.Empty);
        }

        public ICommand PurchaseCommand
        {
            get
            {
                // If building the handler throws, the binding gets a null command and the button
                // has no action.
                try
                {
                    return _icmdPurchase ?? (_icmdPurchase = new RegistrationWindowCommandHandler(this.DoPurchase, true));
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Clears the key, disables the server field, and opens a purchase page whose query carries
        /// the company, contact, email, resolved server host name and machine code. A failure
        /// anywhere, including the DNS lookup in GetLicenseServerHostName, is swallowed, and no
        /// page opens.
        /// </summary>
        private void DoPurchase()
        {
            try
            {
                // The LicenseCode setter acts only if the stored code is not already empty.
                LicenseCode = string.Empty;

                IsLicenseServerEnabled = false;

                UriBuilder oPurchaseUri = new UriBuilder(@"http://store.example/Purchase");
                // Path is replaced outright by WebPageID, so only the scheme, host and port of the
                // base address remain.
                oPurchaseUri.Path = WebPageID;
                oPurchaseUri.Query = string.Concat(new string[]
                    {
                        "companyname=", this.CompanyName,
                        "&contactname=", this.CompanyContactName,
                        "&contactemail=", this.CompanyContactEmail,
                        "&licenseserver=", GetLicenseServerHostName(),
                        "&machinecode=", this.InternalLicenseValidation.LocalMachineCodeString
                    });

                // The absolute URI string is handed to Process.Start; the returned process is not
                // used.
                Process oProcess = Process.Start(oPurchaseUri.Uri.AbsoluteUri);
            }
            catch
            {
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                // DoClose only sets the flag that DialogResult returns and raises no
                // PropertyChanged, so DialogResult has to be read after the command runs.
                return _icmdClose ?? (_icmdClose = new RegistrationWindowCommandHandler(this.DoClose, true));
            }
        }

        void DoClose()
        {
            try
            {
                _bDialogResult = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The enabled flag is taken from IsLicenseServerEnabled == false the first time this is
        /// read. Because the command is cached, later changes to that value do not re-enable or
        /// disable it.
        /// </summary>
        public ICommand ResetCommand { get { return _icmdReset ?? (_icmdReset = new RegistrationWindowCommandHandler(this.DoReset, IsLicenseServerEnabled == false)); } }

        /// <summary>
        /// Restores the server from the stored default, if one exists, then clears the key and
        /// disables the server field.
        /// </summary>
        void DoReset()
        {
            if (!string.IsNullOrEmpty(_oLicenseStorage.DefaultLicenseServer))
            {
                // The stored default is the absolute URI saved by DoActivate, so its scheme, port
                // and path come back too.
                _oLicenseServerUri = new UriBuilder(_oLicenseStorage.DefaultLicenseServer);
                OnPropertyChanged("LicenseServer");
            }

            LicenseCode = string.Empty;

            IsLicenseServerEnabled = false;
        }

        void SetDefaultLicenseServer()
        {
            // Setting port 80 explicitly makes LicenseServerPort report -1 for this default.
            _oLicenseServerUri = new UriBuilder("http://localhost");
            _oLicenseServerUri.Port = 80;
            IsLicenseServerEnabled = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Swapped to the wait cursor during ConnectToLicenseServer and then put back. No change
        /// notification is raised for it.
        /// </summary>
        public System.Windows.Input.Cursor Cursor
        {
            set;
            get;
        }

        bool _bDialogResult = false;

        private InternalLicenseValidation _oInternalLicenseValidation;
        /// <summary>
        /// The records read back from the store. Only the first one is used, as _oLicenseObject.
        /// </summary>
        private ObservableCollection<LicenseObject> _oLicenseObjectCollection;
        private LicenseObjects _oLicenseStorage;
        /// <summary>
        /// The record being edited: the first stored record, or a new one built from the validation
        /// object's paths and key.
        /// </summary>
        private LicenseObject _oLicenseObject;
        public InternalLicenseValidation InternalLicenseValidation
        {
            get
            {
                return _oInternalLicenseValidation;
            }
            // Loads the store, picks or builds the record, and seeds the contact fields. Any
            // exception stops the remaining steps without being reported, but the finally block
            // still refreshes every binding.
            set
            {
                try
                {
                    _oInternalLicenseValidation = value;
                    _oLicenseStorage = _oInternalLicenseValidation.LicenseObjects;

                    // Load runs before ReadLicenseData so that the read sees persisted data and
                    // not an empty store.
                    _oLicenseStorage.Load();
                    _oLicenseObjectCollection = _oLicenseStorage.LicenseObjectCollection.ReadLicenseData(_oInternalLicenseValidation.ValidationKey, _oInternalLicenseValidation.HostAssembly);

                    if (_oLicenseObjectCollection.Count > 0)
                    {
                        _oLicenseObject = _oLicenseObjectCollection[0];
                    
                        // The UriBuilder is rebuilt from the stored server, and its path is forced
                        // to the validation service file. When there is no stored record, the
                        // UriBuilder is left as it was.
                        _oLicenseServerUri = new UriBuilder(_oLicenseObject.LicenseServer);
                        _oLicenseServerUri.Path = "LicenseValidationService.svc";
                    }
                    else
                    {
                        _oLicenseObject = new LicenseObject();
                        _oLicenseObject.HostAssembly = Path.GetFileNameWithoutExtension(_oInternalLicenseValidation.HostAssembly.Location);
                        // The chained assignment also writes the file name into the validation
                        // object's LicenseFileID. Example: a storage path ending in "\app.lic"
                        // gives "app.lic".
                        _oLicenseObject.LicenseFileID = _oInternalLicenseValidation.LicenseFileID = Path.GetFileName(_oInternalLicenseValidation.FileStoragePath);
                        _oLicenseObject.LicenseServer = "http://localhost";
                        _oLicenseObject.LicenseServiceSettingsPath = _oInternalLicenseValidation.LicenseServiceSettingsFilePath;
                        _oLicenseObject.RegistryStoragePath = _oInternalLicenseValidation.RegistryStoragePath;
                        _oLicenseObject.ValidationKey = _oInternalLicenseValidation.ValidationKey;
                    }

                    if (_oInternalLicenseValidation.HasUserData)
                    {
                        List<string> userKeys = _oInternalLicenseValidation.UserData.Keys.Cast<string>().ToList();

                        // For each field, a key found at index 0 of the user-data keys takes the
                        // stored default; any other index, including -1 when the key is absent,
                        // reads the user-data entry. Example: with the company key first and the
                        // contact key second, the company comes from the store default and the
                        // contact from user data. An exception here leaves the later fields
                        // unchanged.
                        _sCompanyName = userKeys.IndexOf(Properties.Resource.COMPANY_ID) == 0 ? _oLicenseStorage.DefaultCompany : _oInternalLicenseValidation.UserData[Properties.Resource.COMPANY_ID].ToString();
                        _sCompanyContactName = userKeys.IndexOf(Properties.Resource.COMPANYCONTACT_ID) == 0 ? _oLicenseStorage.DefaultCompanyContactName : _oInternalLicenseValidation.UserData[Properties.Resource.COMPANYCONTACT_ID].ToString();
                        _sCompanyContactEmail = userKeys.IndexOf(Properties.Resource.COMPANYCONTACTEMAIL_ID) == 0 ? _oLicenseStorage.DefaultCompanyContactEmail : _oInternalLicenseValidation.UserData[Properties.Resource.COMPANYCONTACTEMAIL_ID].ToString();
                    }
                    else
                    {
                        // Store defaults are copied only when non-empty, so otherwise the empty
                        // strings set by the constructor remain.
                        if(!string.IsNullOrEmpty(_oLicenseStorage.DefaultCompany))
                        {
                            _sCompanyName = _oLicenseStorage.DefaultCompany;
                        }
                        if(!string.IsNullOrEmpty(_oLicenseStorage.DefaultCompanyContactName))
                        {
                            _sCompanyContactName = _oLicenseStorage.DefaultCompanyContactName;
                        }
                        if(!string.IsNullOrEmpty(_oLicenseStorage.DefaultCompanyContactEmail))
                        {
                            _sCompanyContactEmail = _oLicenseStorage.DefaultCompanyContactEmail;
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    this.OnPropertyChanged(string.Empty);
                }
            }
        }

        private string _sWebPageID;
        /// <summary>
        /// Used as the whole path of the purchase URL in DoPurchase.
        /// </summary>
        public string WebPageID
        {
            get
            {
                return _sWebPageID;
            }
            set
            {
                _sWebPageID = value;
            }
        }

        /// <summary>
        /// Wraps a plain bool, so the value is never null: false until CancelCommand runs, then
        /// true.
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                return _bDialogResult;
            }
        }

        /// <summary>
        /// Becomes true after an activation path hands a key to OnLicenseLoaded subscribers, or
        /// after a license request that does not end with the no-key identifier.
        /// </summary>
        public bool CloseButtonIsCancel
        {
            get
            {
                return _bCancelButtonIsCancel;
            }
        }

        /// <summary>
        /// Starts true and is turned false by ConnectToLicenseServer when the URL contains the
        /// default-server resource.
        /// </summary>
        public bool IsLicenseCodeEnabled
        {
            get
            {
                return _bIsLicenseCodeEnabled;
            }
        }

        string _sCancelLabel = string.Empty;
        public string CancelLabel
        {
            get
            {
                return _sCancelLabel;
            }
        }

        string _sCopyright = string.Empty;
        public string Copyright
        {
            get
            {
                return _sCopyright;
            }
            set
            {
                _sCopyright = value;
            }
        }
        string _sCaption = string.Empty;
        public string Caption
        {
            get
            {
                return _sCaption;
            }
            set
            {
                _sCaption = value;
            }
        }

        string _sVersion;
        public string Version
        {
            get
            {
                return _sVersion;
            }
            set
            {
                _sVersion = value;
            }
        }

        /// <summary>
        /// Checks are ordered. A valid evaluation returns the day count straight away (12 remaining
        /// of 30 gives "12 of 30 days left"), whether or not it has expired. So the expired text
        /// appears only for an invalid evaluation, and the floating count only for non-evaluation
        /// or invalid licenses.
        /// </summary>
        public string LicenseUsageValue
        {
            get
            {
                if (_oInternalLicenseValidation.IsLicenseValid)
                {
                    if (this._oInternalLicenseValidation.IsEvaluationLicense)
                    {
                        return this._oInternalLicenseValidation.RemainingUsageDays.ToString() + " of " + this._oInternalLicenseValidation.MaxUsageDays.ToString() + " days left";
                    }
                }
                if (_oInternalLicenseValidation.EvaluationExpired && _oInternalLicenseValidation.IsEvaluationLicense)
                {
                    return "License has expired";
                }
                if (this._oInternalLicenseValidation.IsFloatingLicense)
                {
                    return this._oInternalLicenseValidation.CurrentActivationCount.ToString() + " of " + this._oInternalLicenseValidation.MaxActivations.ToString() + " available activations in use";
                }
                return string.Empty;
            }
        }
        string _sELUA;
        public string ELUA
        {
            get
            {
                return _sELUA;
            }
            set
            {
                _sELUA = value;
            }
        }
        ImageSource _bmpLogo;
        public System.Windows.Media.ImageSource Logo
        {
            get
            {
                return _bmpLogo;
            }
            set
            {
                _bmpLogo = value;
            }
        }
        /// <summary>
        /// Invalid licenses get the activation-request text unless the status equals the not-found
        /// resource, in which case they get the contact-publisher text. Valid licenses are split
        /// into expired evaluation, running evaluation, floating and plain active.
        /// </summary>
        public string Reason
        {
            get
            {
                if (!_oInternalLicenseValidation.IsLicenseValid)
                {
                    if (_oInternalLicenseValidation.Status != Properties.Resource.LICENSE_NOT_FOUND)
                    {
                        return Properties.Resource.LICENSE_ACTIVATION_REQUEST;
                    }
                    else
                    {
                        return Properties.Resource.LICENSE_CONTACT_PUBLISHER;
                    }
                }
                else
                {
                    if (_oInternalLicenseValidation.IsEvaluationLicense)
                    {
                        if (_oInternalLicenseValidation.EvaluationExpired)
                        {
                            return Properties.Resource.LICENSE_EVALUATION_EXPIRED;
                        }
                        else
                        {
                            return Properties.Resource.LICENSE_EVALUATION;
                        }
                    }
                    else if (_oInternalLicenseValidation.IsLicenseValid && _oInternalLicenseValidation.ActivationsAreFloating)
                    {
                        return Properties.Resource.LICENSE_FLOATINGCURRENT;
                    }
                    else
                    {
                        return Properties.Resource.LICENSE_ACTIVE;
                    }
                }
            }
        }

        /// <summary>
        /// The MailAddress constructor throws on a null, empty or malformed address, so getting
        /// through construction counts as valid.
        /// </summary>
        private bool IsEmailValid
        {
            get
            {
                try
                {
                    System.Net.Mail.MailAddress oMailAddress = new System.Net.Mail.MailAddress(this.CompanyContactEmail);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Set from a resource by the constructors and spliced between the information resources in
        /// Message's usage text.
        /// </summary>
        string _sLicenseUsageLabel = string.Empty;
        /// <summary>
        /// Chosen text is formatted into a two-line template built from the response resources, so
        /// string.Format fills whatever placeholders those resources hold. A valid license that is
        /// neither an evaluation nor floating falls through and returns the second resource
        /// unformatted. The usage label is used only for an invalid license whose status is not the
        /// not-found resource.
        /// </summary>
        public string Message
        {
            get
            {
                string sResponseTemplate = Properties.Resource.RESPONSE + Environment.NewLine + Properties.Resource.RESPONSE_TYPE;
                string sUsageLabel = Properties.Resource.LICENSE_INFORMATION + _sLicenseUsageLabel + Properties.Resource.LICENSE_INFORMATION_PROMPT;

                if (_oInternalLicenseValidation.ActiveFeature == ApplicationFeatures.Protection)
                {
                   // With the Protection feature active, the usage text is replaced entirely by
                   // the protection resource.
                   sUsageLabel = Properties.Resource.LICENSE_INFORMATION_PROTECTION;
                }

                if (!_oInternalLicenseValidation.IsLicenseValid)
                {
                    if (_oInternalLicenseValidation.Status != Properties.Resource.LICENSE_NOT_FOUND)
                    {
                        return string.Format(sResponseTemplate, Properties.Resource.LICENSE_ACTIVATION_REQUEST + sUsageLabel);
                    }
                    else
                    {
                        return string.Format(sResponseTemplate, Properties.Resource.LICENSE_CONTACT_PUBLISHER);
                    }
                }
                else
                {
                    if (_oInternalLicenseValidation.IsEvaluationLicense)
                    {
                        if (_oInternalLicenseValidation.EvaluationExpired)
                        {
                            return string.Format(sResponseTemplate, Properties.Resource.LICENSE_EVALUATION_EXPIRED);
                        }
                        else
                        {
                            // A valid, unexpired evaluation gets the contact-publisher text here,
                            // while Reason shows the evaluation text for the same state.
                            return string.Format(sResponseTemplate, Properties.Resource.LICENSE_CONTACT_PUBLISHER);
                        }
                    }
                    else
                    {
                        if (_oInternalLicenseValidation.IsLicenseValid)
                        {
                            if (_oInternalLicenseValidation.ActivationsAreFloating)
                            {
                                return string.Format(sResponseTemplate, Properties.Resource.LICENSE_FLOATINGCURRENT_PROMPT);
                            }
                        }
                    }
                }
                return Properties.Resource.RESPONSE_TYPE;
            }
        }
        /// <summary>
        /// Both invalid cases return the same contact text. A valid evaluation gets either the
        /// contact-sales text, when expired, or a day count such as "... 12 of 30 ..." between two
        /// resources. A floating license gets its activation count, and anything else gets the
        /// no-restriction resource.
        /// </summary>
        public string Restrictions
        {
            get
            {
                if (!_oInternalLicenseValidation.IsLicenseValid)
                {
                    if (_oInternalLicenseValidation.Status != Properties.Resource.LICENSE_NOT_FOUND)
                    {
                        return Properties.Resource.RESPONSE_DO_CONTACT;
                    }
                    else
                    {
                        return Properties.Resource.RESPONSE_DO_CONTACT;
                    }
                }
                else
                {
                    if (_oInternalLicenseValidation.IsEvaluationLicense)
                    {
                        if (_oInternalLicenseValidation.EvaluationExpired)
                        {
                            return Properties.Resource.RESPONSE_CONTACT_SALES_FOR_LICENSE;
                        }
                    }

                    if (_oInternalLicenseValidation.IsEvaluationLicense)
                    {
                        return Properties.Resource.RESPONSE_EVALUATION_LICENSE + _oInternalLicenseValidation.RemainingUsageDays + " of " + _oInternalLicenseValidation.MaxUsageDays + Properties.Resource.LICENSE_EVALUATION_COUNT;
                    }
                    else
                    {
                        if (_oInternalLicenseValidation.IsLicenseValid)
                        {
                            if (_oInternalLicenseValidation.ActivationsAreFloating)
                            {
                                return Properties.Resource.RESPONSE_FLOATINGCURRENT + _oInternalLicenseValidation.CurrentActivationCount.ToString() + " of " + _oInternalLicenseValidation.MaxActivations.ToString() + Properties.Resource.LICENSE_FLOATINGCURRENT_COUNT;
                            }
                        }
                    }
                }
                return Properties.Resource.APP_NO_RESTRICTION;
            }
        }

        string _sMachineCodeLabel = string.Empty;
        public string MachineCodeLabel
        {
            get
            {
                return _sMachineCodeLabel;
            }
            // This is the only label setter that announces its own change.
            set
            {
                _sMachineCodeLabel = value;
                OnPropertyChanged("MachineCodeLabel");
            }
        }
        /// <summary>
        /// Read from the validation object each time. The same code goes into the event arguments
        /// and the purchase query.
        /// </summary>
        public string MachineCode
        {
            get
            {
                return _oInternalLicenseValidation.LocalMachineCodeString;
            }
        }

        /// <summary>
        /// Replaced by the connected text once ConnectToLicenseServer gets past its service query.
        /// </summary>
        string _sActivationLabel = string.Empty;
        public string ActivateLabel
        {
            get
            {
                return _sActivationLabel;
            }
        }

        string _sCompanyName = string.Empty;
        public string CompanyName
        {
            get
            {
                return _sCompanyName;
            }
            // The value is mirrored into the store default and all bindings refresh when they
            // differ, or when the default is empty, even if the value is empty too. The setter
            // itself never calls Save, and it reads _oLicenseStorage, so the store must already be
            // loaded.
            set
            {
                _sCompanyName = value;
                if (string.IsNullOrEmpty(_oLicenseStorage.DefaultCompany) || _oLicenseStorage.DefaultCompany != value)
                {
                    _oLicenseStorage.DefaultCompany = value;
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        string _sCompanyContactName = string.Empty;
        public string CompanyContactName
        {
            get
            {
                return _sCompanyContactName;
            }
            // Follows the same mirror-and-refresh rule as CompanyName, for the stored default
            // contact name.
            set
            {
                _sCompanyContactName = value;
                if (string.IsNullOrEmpty(_oLicenseStorage.DefaultCompanyContactName) || _oLicenseStorage.DefaultCompanyContactName != value)
                {
                    _oLicenseStorage.DefaultCompanyContactName = value;
                    OnPropertyChanged(string.Empty);
                }
            }
        }
        string _sCompanyContactEmail = string.Empty;
        public string CompanyContactEmail
        {
            get
            {
                return _sCompanyContactEmail;
            }
            // Follows the same rule again, for the stored default contact email.
            set
            {
                _sCompanyContactEmail = value;
                if (string.IsNullOrEmpty(_oLicenseStorage.DefaultCompanyContactEmail) || _oLicenseStorage.DefaultCompanyContactEmail != value)
                {
                    _oLicenseStorage.DefaultCompanyContactEmail = value;
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// Switches only the scheme of the shared UriBuilder and raises no notification. Setting
        /// LicenseServer to a non-default host forces the scheme back to http.
        /// </summary>
        public bool IsSecureServer
        {
            get
            {
                return this._oLicenseServerUri.Scheme == "https";
            }
            set
            {
                if(value)
                {
                    this._oLicenseServerUri.Scheme = "https";
                }
                else
                {
                    _oLicenseServerUri.Scheme = "http";
                }
            }
        }

        private UriBuilder _oLicenseServerUri;
        /// <summary>
        /// The getter exposes only the host. The setter is ignored for floating licenses. The
        /// default-server host clears the path and uses port 80; any other host gets http and the
        /// validation service path. The final empty-name notification already covers the two named
        /// ones before it.
        /// </summary>
        public string LicenseServer
        {
            get
            {
                return _oLicenseServerUri.Host;
            }
            set
            {
                if (!_oInternalLicenseValidation.IsFloatingLicense)
                {
                    _oLicenseServerUri.Host = value;
                    
                    if (value == Properties.Resource.DEFAULT_LICENSE_SERVER_URL)
                    {
                        _oLicenseServerUri.Path = string.Empty;
                        _oLicenseServerUri.Port = 80;
                    }
                    else
                    {
                        _oLicenseServerUri.Scheme = "http";
                        _oLicenseServerUri.Path = "LicenseValidationService.svc";
                    }
                    OnPropertyChanged("LicenseServer");
                    OnPropertyChanged("IsPortValueEnabled");
                    OnPropertyChanged(string.Empty);
                }
            }
        }

        /// <summary>
        /// Port 80 is shown as -1, the UriBuilder value meaning the scheme's default. Example: 8080
        /// reads back as 8080, while 80 reads back as -1. UriBuilder rejects values below -1 or
        /// above 65535, and the setter raises no notification.
        /// </summary>
        public int LicenseServerPort
        {
            get
            {
                return _oLicenseServerUri.Port == 80 ? -1 : _oLicenseServerUri.Port;
            }
            set
            {
                _oLicenseServerUri.Port = value;
            }
        }

        public string LicenseStatus
        {
            get
            {
                return _oInternalLicenseValidation.Status;
            }
        }
        /// <summary>
        /// While true, LicenseCode reads as empty whatever the validation object holds. Every
        /// assignment that changes the code resets it to false.
        /// </summary>
        bool _bLicenseKeyIsClear;
        bool _bIsModified;
        /// <summary>
        /// The assignment inside the condition both records and tests whether the value differs
        /// from the stored code. The no-key identifier is stored as empty, so writing it when the
        /// stored code is already empty still counts as a change and stores empty again. The
        /// contact fields are then re-read by the same index-0 rule used by the
        /// InternalLicenseValidation setter, and fall back to the store defaults if that throws.
        /// </summary>
        public string LicenseCode
        {
            get
            {
                if (_bLicenseKeyIsClear)
                {
                    return string.Empty;
                }
                return _oInternalLicenseValidation.LicenseCode;
            }
            set
            {
                if(_bIsModified = _oInternalLicenseValidation.LicenseCode != value)
                { 
                    _oInternalLicenseValidation.LicenseCode = value == Properties.Resource.ACTIVATION_NO_LICENSE_KEY_ID ? string.Empty : value;

                    try
                    {
                        if (_oInternalLicenseValidation.HasUserData)
                        {
                            List<string> userKeys = _oInternalLicenseValidation.UserData.Keys.Cast<string>().ToList();

                            _sCompanyName = userKeys.IndexOf(Properties.Resource.COMPANY_ID) == 0 ? _oLicenseStorage.DefaultCompany : _oInternalLicenseValidation.UserData[Properties.Resource.COMPANY_ID].ToString();
                            _sCompanyContactName = userKeys.IndexOf(Properties.Resource.COMPANYCONTACT_ID) == 0 ? _oLicenseStorage.DefaultCompanyContactName : _oInternalLicenseValidation.UserData[Properties.Resource.COMPANYCONTACT_ID].ToString();
                            _sCompanyContactEmail = userKeys.IndexOf(Properties.Resource.COMPANYCONTACTEMAIL_ID) == 0 ? _oLicenseStorage.DefaultCompanyContactEmail : _oInternalLicenseValidation.UserData[Properties.Resource.COMPANYCONTACTEMAIL_ID].ToString();
                        }
                    }
                    catch
                    {
                        _sCompanyName = _oLicenseStorage.DefaultCompany;
                        _sCompanyContactName = _oLicenseStorage.DefaultCompanyContactName;
                        _sCompanyContactEmail = _oLicenseStorage.DefaultCompanyContactEmail;
                    }
                    _bLicenseKeyIsClear = false;
                    this.OnPropertyChanged(string.Empty);
                }
            }
        }

        public string RegistrationTitle
        {
            get
            {
                // A space is inserted between the title and the resource; AboutTitle below joins
                // its parts with no separator.
                return _sTitle + " " + Properties.Resource.REGISTRATION;
            }
        }
        public string AboutTitle
        {
            get
            {
                return Properties.Resource.APP_ABOUT + _sTitle;
            }
        }
        private string _sTitle;
        public string Title
        {
            get
            {
                return _sTitle;
            }
            set
            {
                _sTitle = value;
            }
        }

        private bool _bIsUserNameFocussed = false;
        public bool IsUserNameFocussed
        {
            get
            {
                return _bIsUserNameFocussed;
            }
            // When true, the flag is first pushed to false and announced, then set to true and
            // announced again. Listeners therefore see a change to true every time, even if the
            // flag was already true.
            set
            {
                if(value)
                {
                    _bIsUserNameFocussed = false;
                    this.OnPropertyChanged("IsUserNameFocussed");
                }
                _bIsUserNameFocussed = value;
                this.OnPropertyChanged("IsUserNameFocussed");
            }
        }

        private bool _bIsCompanyFocussed = false;
        public bool IsCompanyFocussed
        {
            get
            {
                return _bIsCompanyFocussed;
            }
            // Uses the same false-then-true pulse as IsUserNameFocussed, for the company field.
            set
            {
                if (value)
                {
                    _bIsCompanyFocussed = false;
                    this.OnPropertyChanged("IsCompanyFocussed");
                }
                _bIsCompanyFocussed = value;
                this.OnPropertyChanged("IsCompanyFocussed");
            }
        }

        private bool _bIsEmailFocussed = false;
        public bool IsEmailFocussed
        {
            get
            {
                return _bIsEmailFocussed;
            }
            // Uses the same pulse for the email field.
            set
            {
                if (value)
                {
                    _bIsEmailFocussed = false;
                    this.OnPropertyChanged("IsEmailFocussed");
                }
                _bIsEmailFocussed = value;
                this.OnPropertyChanged("IsEmailFocussed");
            }
        }

        private bool _bIsLicenseServerFocussed = false;
        public bool IsLicenseServerFocussed
        {
            get
            {
                return _bIsLicenseServerFocussed;
            }
            // Uses the same pulse for the license server field.
            set
            {
                if (value)
                {
                    _bIsLicenseServerFocussed = false;
                    this.OnPropertyChanged("IsLicenseServerFocussed");
                }
                _bIsLicenseServerFocussed = value;
                this.OnPropertyChanged("IsLicenseServerFocussed");
            }
        }

        private bool _bIsLicenseServerPortFocussed = false;
        public bool IsLicenseServerPortFocussed
        {
            get
            {
                return _bIsLicenseServerPortFocussed;
            }
            // Uses the same pulse for the server port field.
            set
            {
                if (value)
                {
                    _bIsLicenseServerPortFocussed = false;
                    this.OnPropertyChanged("IsLicenseServerPortFocussed");
                }
                _bIsLicenseServerPortFocussed = value;
                this.OnPropertyChanged("IsLicenseServerPortFocussed");
            }
        }

        private bool _bIsLicenseKeyFocussed = false;
        public bool IsLicenseKeyFocussed
        {
            get
            {
                return _bIsLicenseKeyFocussed;
            }
            // Uses the same pulse for the license key field.
            set
            {
                if (value)
                {
                    _bIsLicenseKeyFocussed = false;
                    this.OnPropertyChanged("IsLicenseKeyFocussed");
                }
                _bIsLicenseKeyFocussed = value;
                this.OnPropertyChanged("IsLicenseKeyFocussed");
            }
        }

        public Visibility MessageVisibilty
        {
            get
            {
                // Message is rebuilt on each read, so this follows the current license state.
                if (!string.IsNullOrEmpty(Message))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility MachineCodeVisibilty
        {
            get
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapsed only when a validation object is set and the license is neither valid nor an
        /// evaluation. With no validation object, it stays visible.
        /// </summary>
        public Visibility RegisteredToVisibilty
        {
            get
            {
                if (_oInternalLicenseValidation != null)
                {
                    if (!_oInternalLicenseValidation.IsLicenseValid && !_oInternalLicenseValidation.IsEvaluationLicense)
                    {
                        return Visibility.Collapsed;
                    }
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Shown only for an invalid license that already has a key, so a rejected key gets its
        /// status displayed. With no validation object, it stays collapsed.
        /// </summary>
        public Visibility LicenseStatusVisibilty
        {
            get
            {
                if (_oInternalLicenseValidation != null)
                {
                    if (!_oInternalLicenseValidation.IsLicenseValid && !string.IsNullOrEmpty(this.LicenseCode))
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }
        public Visibility LicenseCountVisibilty
        {
            get
            {
                if (!string.IsNullOrEmpty(LicenseUsageValue))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns Hidden rather than Collapsed, so the server row keeps its layout space when it
        /// is not shown to an evaluation user.
        /// </summary>
        public Visibility LicenseServerVisibilty
        {
            get
            {
                if (_oInternalLicenseValidation.IsEvaluationLicense)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        public bool IsPortValueEnabled
        {
            get
            {
                // The port is editable for any host except the default-server resource, which
                // LicenseServer pins to port 80.
                return _oLicenseServerUri.Host != Properties.Resource.DEFAULT_LICENSE_SERVER_URL;
            }
        }

        private bool _bIsLicenseCodeEnabled = true;
        private bool _bCancelButtonIsCancel;
        private bool _bIsLicenseServerEnabled;

        /// <summary>
        /// While no key is entered, this always reads true, and the stored flag matters only once a
        /// key exists. Example: after DoActivate stores false with an empty key, the getter still
        /// returns true. The setter announces IsLicenseCodeEnabled and IsPortValueEnabled, but not
        /// this property itself.
        /// </summary>
        public bool IsLicenseServerEnabled
        {
            get
            {
                if (!string.IsNullOrEmpty(this.LicenseCode))
                {
                    return _bIsLicenseServerEnabled;
                }
                return true;
            }
            set
            {
                if (_bIsLicenseServerEnabled != value)
                {
                    _bIsLicenseServerEnabled = value;
                    this.OnPropertyChanged("IsLicenseCodeEnabled");
                    this.OnPropertyChanged("IsPortValueEnabled");
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// First probes the URL with a 5-second request whose response is ignored; a failed probe
        /// only restores the cursor, and the method carries on. For a URL that does not contain the
        /// default-server resource, it then queries the host-assemblies service and returns the
        /// reply. Otherwise it disables the key field. The cursor is restored on the way out.
        /// </summary>
        String ConnectToLicenseServer(String serviceURL)
        {
            String data = string.Empty;
            System.Windows.Input.Cursor oldCursor = this.Cursor;
            this.Cursor = System.Windows.Input.Cursors.Wait;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(serviceURL);
                request.Timeout = 5000;

                try
                {
                    System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
                }
                catch (System.Exception)
                {
                    this.Cursor = oldCursor;
                }
            }
            catch (System.Exception)
            {
            }

            try
            {
                if (!serviceURL.Contains(Properties.Resource.DEFAULT_LICENSE_SERVER_URL))
                {
                    try
                    {
                        // Drops the first ten characters and keeps everything up to and including
                        // the last backslash. Example: if the last backslash is at index 25, the
                        // characters at indexes 10 through 25 are kept. With no backslash the
                        // length comes out negative, Substring throws, and the catch below handles
                        // it.
                        string sSettingsDirectory = _oInternalLicenseValidation.LicenseServiceSettingsFilePath.Substring(10, _oInternalLicenseValidation.LicenseServiceSettingsFilePath.LastIndexOf(@"\") + 1 - 10);
                        // Sends one parameter name, "assembly", with one value: the directory
                        // taken above plus the request file name.
                        data = _oInternalLicenseValidation.QueryWebService(@"ServiceHostAssemblies.svc", new string[] { "assembly" }, new string[] { sSettingsDirectory + @"requestURI.xml" });
                    }
                    catch (System.Exception)
                    {
                        this.Cursor = oldCursor;
                        // The early empty return happens only when no code is held. With a code
                        // present, a failed query still falls through and sets the connected
                        // label.
                        if (string.IsNullOrEmpty(_oInternalLicenseValidation.LicenseCode))
                        {
                            return data;
                        }
                    }
                    _sActivationLabel = Properties.Resource.LICENSE_CONNECTED;
                }
                else
                {
                    _bIsLicenseCodeEnabled = false;
                }
            }
            catch (System.Exception)
            {
            }
            this.Cursor = oldCursor;
            return data;
        }

        /// <summary>
        /// Resolves the server host through DNS, then appends the separator resource and the DNS
        /// suffix of the first adapter that GetAllNetworkInterfaces lists. It throws when the
        /// lookup fails or no adapter exists, and DoPurchase's catch absorbs that.
        /// </summary>
        private string GetLicenseServerHostName()
        {
            System.Net.IPHostEntry oHostEntry = System.Net.Dns.GetHostEntry(_oLicenseServerUri.Host);
            System.Net.NetworkInformation.IPInterfaceProperties oInterfaceProperties = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()[0].GetIPProperties();
            return oHostEntry.HostName + Properties.Resource.DNS_SUFFIX_SEPARATOR + oInterfaceProperties.DnsSuffix;
        }

        #endregion
    }
    #endregion
}
