using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using Brasatro.Talsavio.Licensing.Licensevalidation.Events;

namespace Brasatro.Talsavio.Licensing.CMSClashlicensing
{
    /// <summary>
    /// The add-in's licence, as the plug-ins and the licence program ask for it. Every check loads the stored
    /// licence again and asks the licence engine; a key entered in the registration window is saved to the
    /// licence store and loaded.
    /// </summary>
    public static class InitializeLicense
    {
        private const string C_VALIDATIONKEY = "Brasatro.Talsavio.CMSClash";
        private const string C_WEBPAGEID = "ClashManagement";
        private const string C_LICENSEFILEID = "CMSClash.lic";

        private static InternalLicenseValidation _License;

        public static event EventHandler<RegistrationWindowEventArgs> OnRegistrationWindowClosed;

        public static string Caption { get; set; }

        public static string Copyright { get; set; }

        public static string EndUserAgreement { get; set; }

        public static Bitmap Image { get; set; }

        public static string WindowTitle { get; set; }

        public static string Version { get; set; }

        public static string LicenseMessageFormat
        {
            get { return "Licensed to: {0}"; }
        }

        /// <summary>
        /// The add-in's one licence, filed under this licensing library, which the licence program and both plug-ins
        /// share; its key file lives under the user's AppData folder.
        /// </summary>
        internal static InternalLicenseValidation License
        {
            get
            {
                if (_License == null)
                {
                    _License = new InternalLicenseValidation(C_VALIDATIONKEY, typeof(InitializeLicense).Assembly);
                    if (string.IsNullOrEmpty(_License.FileStoragePath))
                    {
                        _License.FileStoragePath = Environment.GetEnvironmentVariable("USERPROFILE") + @"\" + "AppData" + @"\" + C_LICENSEFILEID;
                    }
                    _License.LicenseFileID = Path.GetFileName(_License.FileStoragePath);
                    _License.LicenseServiceSettingsFilePath = "file:///" + Environment.GetEnvironmentVariable("PROGRAMDATA") + @"\Brasatro\LicenseServiceSettings.xml";
                    _License.OnLicenseLoaded += SaveEnteredLicense;
                    _License.OnLicenseRequested += SaveEnteredLicense;
                }
                return _License;
            }
        }

        /// <summary>
        /// The program or plug-in that asks (the plug-ins' update checks compare its version as the installed one).
        /// </summary>
        public static Assembly HostAssembly
        {
            get { return FindHostAssembly(); }
        }

        public static bool IsLicenseValid
        {
            get { return Checked.IsLicenseValid; }
        }

        public static bool IsEvaluationLicense
        {
            get { return Checked.IsEvaluationLicense; }
        }

        public static bool EvaluationExpired
        {
            get { return Checked.EvaluationExpired; }
        }

        public static bool IsFloatingLicense
        {
            get { return Checked.IsFloatingLicense; }
        }

        public static int CurrentActivationCount
        {
            get { return Checked.CurrentActivationCount; }
        }

        public static int MaxActivations
        {
            get { return Checked.MaxActivations; }
        }

        public static string Status
        {
            get { return Checked.Status; }
        }

        /// <summary>
        /// Who the licence is for, or until when the evaluation runs; throws a LicensingException without a valid licence.
        /// </summary>
        public static string EvaluationLicenseMessage
        {
            get { return Checked.InitializeLicense(); }
        }

        private static InternalLicenseValidation Checked
        {
            get
            {
                Load();
                return License;
            }
        }

        public static bool Load()
        {
            try
            {
                return License.Load();
            }
            catch
            {
                return false;
            }
        }

        public static bool CheckIfFeatureIsValid(ApplicationFeatures _Feature, bool bConsiderHigherFeatures)
        {
            return Checked.CheckIfFeatureIsValid((int)_Feature, bConsiderHigherFeatures);
        }

        public static Window ShowAboutWindow(Bitmap bmpImage)
        {
            return License.ShowAboutWindow(EndUserAgreement, Caption, Copyright, Version, WindowTitle, C_WEBPAGEID, bmpImage);
        }

        /// <summary>
        /// The registration window, not yet shown; closing it raises OnRegistrationWindowClosed.
        /// </summary>
        public static Window ShowRegisterWindow(bool bResetStatus)
        {
            if (bResetStatus)
            {
                License.ResetStatus();
            }
            Window _Registration = License.ShowRegistrationWindow(WindowTitle, C_WEBPAGEID);
            _Registration.Closed += (sender, e) => OnRegistrationWindowClosed?.Invoke(sender, new RegistrationWindowEventArgs());
            return _Registration;
        }

        public static void DisableRegistrationEvents()
        {
            OnRegistrationWindowClosed = null;
        }

        /// <summary>
        /// Saves the licence that the registration window requested or loaded, then loads it again.
        /// </summary>
        internal static void SaveEnteredLicense(object sender, LicenseEventsArgs e)
        {
            if (!string.IsNullOrEmpty(e.LicenseCode))
            {
                License.LicenseCode = e.LicenseCode;
            }
            License.SaveFile();
            Load();
        }

        private static Assembly FindHostAssembly()
        {
            foreach (StackFrame frame in new StackTrace().GetFrames())
            {
                Assembly caller = frame.GetMethod()?.DeclaringType?.Assembly;
                if (caller != null && caller != typeof(InitializeLicense).Assembly)
                {
                    return caller;
                }
            }
            return typeof(InitializeLicense).Assembly;
        }
    }
}
