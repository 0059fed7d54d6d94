using System;
using System.Windows.Input;
using Autodesk.Windows;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.Properties;
using static Brasatro.Talsavio.CMSGlobal.Clash.UpdateManagement.AddinUpdate;
using HelpProvider = Brasatro.Talsavio.CMSGlobal.Help.HelpProvider;

namespace Brasatro.Talsavio.Navisworks.Plugins.ClashManagement.UI.Commands
{
    /// <summary>
    /// Routes the Add-ins panel's Help, About, Register and Check For Updates buttons by their Id, as the AutoCAD
    /// plug-in's commands of the same names do.
    /// </summary>
    internal class cmsClashAddinCommandHandler : ICommand
    {
        #region ICommand Members
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// Unknown button ids are ignored; any exception is written to the console.
        /// </summary>
        public void Execute(object parameter)
        {
            try
            {
                switch (((RibbonButton)parameter).Id)
                {
                    case "ID_CMSA_TLCL_HELP":
                        HelpProvider.ShowHelpTableOfContents();
                        break;
                    case "ID_CMSA_TLCL_ABOUT":
                        SetLicenseWindowDetails();
                        InitializeLicense.ShowAboutWindow(Resources.Application).ShowDialog();
                        break;
                    case "ID_CMSA_TLCL_REGISTER":
                        SetLicenseWindowDetails();
                        InitializeLicense.ShowRegisterWindow(false).ShowDialog();
                        // Called only after the modal register window has returned.
                        InitializeLicense.DisableRegistrationEvents();
                        break;
                    case "ID_CMSA_TLCL_CKUPD":
                        // Both answers are attached before the check, once each (the start-up check may have
                        // left one attached); whichever answers shows its notification and detaches both.
                        UpdateNotify.OnUpdateAvailable -= cmsNWRibbon.UpdateNotify_OnUpdateAvailable;
                        UpdateNotify.OnSoftwareUpToDate -= cmsNWRibbon.UpdateNotify_OnSoftwareUpToDate;
                        UpdateNotify.OnUpdateAvailable += cmsNWRibbon.UpdateNotify_OnUpdateAvailable;
                        UpdateNotify.OnSoftwareUpToDate += cmsNWRibbon.UpdateNotify_OnSoftwareUpToDate;
                        UpdateNotify.CheckForUpdate(true, InitializeLicense.HostAssembly);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// What the about and registration windows show: only the label of the licence message as caption.
        /// </summary>
        private static void SetLicenseWindowDetails()
        {
            InitializeLicense.Load();
            InitializeLicense.Caption = string.Format(InitializeLicense.LicenseMessageFormat, string.Empty).Replace(": ", string.Empty);
            InitializeLicense.Copyright = "© 2007-" + DateTime.Now.Year + " zensatix.com";
            InitializeLicense.EndUserAgreement = Resources.ELUA;
            InitializeLicense.Image = Resources.Application;
            InitializeLicense.WindowTitle = "Clash Management Suite for Autodesk® Navisworks®";
            InitializeLicense.Version = typeof(cmsClashAddinCommandHandler).Assembly.GetName().Version.ToString();
        }
    }
}
