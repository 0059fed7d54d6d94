/*
 * Supplies the event-argument types, ribbon command handlers and registry and menu-customization
 * helpers for a clash-management add-in running inside AutoCAD. Ribbon buttons reach the add-in
 * through two ICommand classes, which compare the button Id against fixed strings and forward to
 * the palette, the clash tagger, the xref settings or helper methods. ClashToggleCommand also uses
 * CanExecute to set each toggle's check state from the current settings. AcadRegistry reads and
 * writes load-on-startup flags under the current user's registry, and merges the add-in's ribbon
 * tab from a partial customization file into workspaces that lack it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Win32;
using System.Diagnostics;
using System.Windows.Input;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;

//AutoCAD Dlls
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Customization;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadWin = Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using RibbonButton = Autodesk.Windows.RibbonButton;
using RibbonToggleButton = Autodesk.Windows.RibbonToggleButton;

namespace ClashEditor
{
    #region EvenArgs

    /// <summary>
    /// Carries a single menu folder path, set after construction through the MenuFolder property.
    /// </summary>
    internal class MenuFolderEventArgs : EventArgs
    {
        private string _MenuFolder;

        internal MenuFolderEventArgs()
        {

        }

        internal string MenuFolder
        {
            get
            {
                return this._MenuFolder;
            }
            set
            {
                this._MenuFolder = value;
            }
        }
    }

    /// <summary>
    /// Reports whether an operation succeeded, together with the exception that describes a
    /// failure.
    /// </summary>
    internal class ResultEventArgs : EventArgs
    {
        internal bool Succeeded;
        internal System.Exception Failure;

        public ResultEventArgs(bool bResponse, System.Exception e)
        {
            this.Succeeded = bResponse;
            this.Failure = e;
        }

        public bool Success
        {
            get
            {
                return this.Succeeded;
            }
        }

        public System.Exception Error
        {
            get
            {
                return this.Failure;
            }
        }
    }

    /// <summary>
    /// Pairs the HTTP request that failed with the exception it raised, so a handler can inspect
    /// both.
    /// </summary>
    internal class RequestFailedEventArgs : EventArgs
    {
        internal System.Net.HttpWebRequest HttpRequest;
        internal System.Exception Failure;

        internal RequestFailedEventArgs(System.Net.HttpWebRequest _HttpRequest, System.Exception _Error)
        {
            this.HttpRequest = _HttpRequest;
            this.Failure = _Error;
        }

        public System.Net.HttpWebRequest Request
        {
            get
            {
                return this.HttpRequest;
            }
        }

        public System.Exception Error
        {
            get
            {
                return this.Failure;
            }
        }
    }

    /// <summary>
    /// Status flags for a long-running operation. Only IsCompleted and IsFaulted have setters;
    /// Cancelled and Failure can be set only through their internal fields.
    /// </summary>
    internal class StatusEventArgs : EventArgs
    {
        internal bool Cancelled;
        internal bool Completed;
        internal bool Faulted;
        internal System.Exception Failure;

        public StatusEventArgs()
        {

        }

        /// <summary>
        /// These two flags are static, so every StatusEventArgs instance reads and writes the same
        /// pair of values.
        /// </summary>
        internal static bool ShowWarnings = true;
        internal static bool ShowNotices = true;

        public bool IsCancelled
        {
            get
            {
                return this.Cancelled;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return this.Completed;
            }
            set
            {
                this.Completed = value;
            }
        }

        public bool IsFaulted
        {
            get
            {
                return this.Faulted;
            }
            set
            {
                this.Faulted = value;
            }
        }

        public System.Exception Error
        {
            get
            {
                return this.Failure;
            }
        }

        /// <summary>
        /// Setting this on any instance changes the shared static flag for all instances, including
        /// ones already handed to other handlers.
        /// </summary>
        public bool WarningsEnabled
        {
            get
            {
                return ShowWarnings;
            }
            set
            {
                ShowWarnings = value;
            }
        }

        public bool NoticesEnabled
        {
            get
            {
                return ShowNotices;
            }
            set
            {
                ShowNotices = value;
            }
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Opens the add-in configuration window from its ribbon button. CanExecute always returns
    /// true, so the button is never disabled.
    /// </summary>
    internal class AddinConfigCommand : ICommand
    {
        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                // A parameter that is not a RibbonButton throws here, and the empty catch turns
                // that into a silent no-op, as it does for any other Id.
                string _Button = ((RibbonButton)parameter).Id;

                if (_Button == "cmsShowAddinConfiguration")
                {
                    ClashManagementPaletteSet._ShowAddinConfigWindow();
                }
            }
            catch
            {

            }
        }

        #endregion
    }

    /// <summary>
    /// Handles the toggle and action buttons on the clash ribbon. CanExecute always returns true,
    /// but it also sets each toggle's IsChecked from the live state.
    /// </summary>
    internal class ClashToggleCommand : ICommand
    {
        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            RibbonButton _Button = (RibbonButton)parameter;

            // The toggle mirrors palette visibility. If reading the palette throws, the button is
            // shown unchecked.
            if (_Button.Id == "cmsShowInterfere_AutocadXrefs")
            {
                try
                {
                    (parameter as RibbonToggleButton).IsChecked = solteFen_plugin.ClashPalette.Visible;
                }

                catch
                {
                    (parameter as RibbonToggleButton).IsChecked = false;
                }
            }

            if (_Button.Id == "cmsEnableClashIsolation")
            {
                try
                {
                    // The isolation setting is reflected only for a drawing that has been saved
                    // under a name. An unnamed drawing shows the toggle unchecked.
                    if (MyCommands.ActiveDocument.IsNamedDrawing == true)
                    {
                        (parameter as RibbonToggleButton).IsChecked = MyCommands.ClashTagger.EnableClashIsolation;
                    }
                    else
                    {
                        (parameter as RibbonToggleButton).IsChecked = false;
                    }
                }

                catch
                {
                    (parameter as RibbonToggleButton).IsChecked = false;
                }
            }

            if (_Button.Id == "cmsEnableXRefAutoLoad")
            {
                try
                {
                    // Works like the isolation toggle. The stored xref auto-load flag is shown
                    // only for a named drawing, otherwise unchecked.
                    if (MyCommands.ActiveDocument.IsNamedDrawing == true)
                    {
                        (parameter as RibbonToggleButton).IsChecked = Xrefs.AutoLoadXrefs;
                    }
                    else
                    {
                        (parameter as RibbonToggleButton).IsChecked = false;
                    }
                }

                catch
                {
                    (parameter as RibbonToggleButton).IsChecked = false;
                }
            }

            // The toggles' enabled state never depends on the Id. The checks above only set their
            // check marks.
            return true;
        }

        public void Execute(object parameter)
        {
            try
            {
                // The Ids are tested with independent ifs rather than else-if. Each Id string is
                // distinct, so at most one branch runs per click.
                string _Button = ((RibbonButton)parameter).Id;

                if (_Button == "cmsEnableClashIsolation")
                {
                    //Enable or disable wndow when closing
                    MyCommands.ClashTagger.EnableClashIsolation = !(parameter as RibbonToggleButton).IsChecked;
                    // The tagger and the palette are set to the same value, the inverse of the
                    // toggle's IsChecked at the moment Execute reads it, so the two stay in step.
                    solteFen_plugin.ClashPalette.EnableClashIsolation = !(parameter as RibbonToggleButton).IsChecked;
                }

                if (_Button == "cmsEnableXRefAutoLoad")
                {
                    //Autoload XRef Files
                    Xrefs.AutoLoadXrefs = !(parameter as RibbonToggleButton).IsChecked;
                }

                if (_Button == "cmsFinishSession")
                {
                    // ReloadXrefState receives true only when the user answers Yes. Button2 makes
                    // No the default, so pressing Enter does not end the session.
                    ClashPluginHelper.ReloadXrefState(System.Windows.Forms.MessageBox.Show("Are you really sure to close Talsavio Clash Management?", "Finish session",
                                             System.Windows.Forms.MessageBoxButtons.YesNo,
                                             System.Windows.Forms.MessageBoxIcon.Question,
                                             System.Windows.Forms.MessageBoxDefaultButton.Button2,
                                             System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly)
                                             == System.Windows.Forms.DialogResult.Yes);
                }

                if (_Button == "cmsSaveDefaultConfiguration")
                {
                    // The same dialog is opened with the same argument from the
                    // clsActiveDatabaseNavigationSet branch below.
                    ClashPluginHelper.ShowConfigurationFileDialog(true);
                }

                if (_Button == "cmsShowInterfere_AutocadXrefs")
                {
                    try
                    {
                        solteFen_plugin.ClashPalette.cmsInitializeAddin();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        // AutoCAD runtime exceptions are caught before the general handler. Both
                        // write the message and the stack trace to the active document's command
                        // line instead of letting them reach the outer empty catch.
                        acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(e.Message + Environment.NewLine + e.StackTrace + Environment.NewLine);
                    }
                    catch (System.Exception ex)
                    {
                        acadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
                    }
                }

                if (_Button == "clsActiveDatabaseNavigationSet")
                {
                    ClashPluginHelper.ShowConfigurationFileDialog(true);
                }

                // Any exception thrown outside the palette-initialisation branch ends in the empty
                // catch below, so button failures are not reported.
                if (_Button == "clsNAVIS_in")
                {
                    ClashPluginHelper.ResetClashViews();
                }
            }
            catch
            {

            }
        }

        #endregion
    }

    #endregion

    #region AcadRegistry

    /// <summary>
    /// Registry and customization helpers. The settings below are static fields, not constants or
    /// readonly, so they can be changed at runtime.
    /// </summary>
    internal static class AcadRegistry
    {
        internal static string RegistryRoot = @"Software\Brasatro\TalsaVio\AutoCAD\";
        internal static string CuiFileSuffix = ".cuix";
        /// <summary>
        /// Joined with CuiFileSuffix to form the full path of the partial customization file that
        /// AddRibbonTabToWorkspaces opens.
        /// </summary>
        internal static string CuiFilePrefix = @"C:\Brasatro\TalsavioPCF\Brasatro_EN_2014";
        internal static string ClashPanelName = "CmsClashManager";
        internal static string ClashTabAlias = "Talsavio_Clash_Management";
        internal static string ClashTabName = "Brasatro_EN_2014";

        /// <summary>
        /// Returns the names of the subkeys directly under RegistryRoot in HKEY_CURRENT_USER, one
        /// per version entry the add-in has stored.
        /// </summary>
        public static StringCollection InstalledVersions
        {
            get
            {
                StringCollection sRetorn = new StringCollection();
                RegistryKey acadRegistryKey = Registry.CurrentUser.OpenSubKey(AcadRegistry.RegistryRoot, false);
                sRetorn.AddRange(acadRegistryKey.GetSubKeyNames());
                return sRetorn;
            }
        }

        /// <summary>
        /// Scans two levels below RegistryRoot (version, then child key) and returns true at the
        /// first child whose LoadOnAutocadStartup value converts to true. A missing value converts
        /// to false, so it is skipped.
        /// </summary>
        public static Boolean HasEnabledProfile
        {
            get
            {
                //Por defecto no está actuvado
                bool bResponse = false;

                //Recorrido principal
                    foreach (string sVersion in InstalledVersions)
                    {
                        //Obtengo las versiones
                        StringCollection scSubs = new StringCollection();
                        scSubs.AddRange(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AcadRegistry.RegistryRoot + sVersion, false).GetSubKeyNames());

                        //Recorrido secundario
                        foreach (string _scSubItem in scSubs)
                        {
                            if (Convert.ToBoolean(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AcadRegistry.RegistryRoot + sVersion + "\\" + _scSubItem, false).GetValue("LoadOnAutocadStartup")) == true)
                                return true;
                        }
                    }
                return bResponse;
            }
        }

        private static string AdnProductLocalizationKey
        {
            get
            {
                // Reads the ADN_ProductLCID value from AutoCAD's own key for the running version.
                // IsEnabled uses it as the name of the child key below the version.
                return Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\Autodesk\\AutoCAD\\" + AcadProductVersion, false).GetValue("ADN_ProductLCID").ToString();
            }
        }

        private static string AcadProductVersion
        {
            get
            {
                //Returns the reference to Autocad Main minor version
                string sRetorn;
                // Builds the version key name from the host's version. For example, version 19.1
                // gives "R19.1".
                sRetorn = "R" + acadApp.Version.Major;
                sRetorn += "." + acadApp.Version.Minor;

                return sRetorn;
            }
        }

        public static bool IsEnabled
        {
            get
            {
                // Defaults to true, so any failure to open or read the key reports the add-in as
                // enabled.
                bool bResponse = true;
                RegistryKey registryKey;

                try
                {
                    registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryRoot + AcadProductVersion + "\\" + AdnProductLocalizationKey, false);

                    // The DWORD is converted to an int and then to a bool: 0 gives false and any
                    // other value gives true. If the value is missing, Convert.ToInt32(null)
                    // yields 0, so the result is false.
                    bResponse = Convert.ToBoolean(Convert.ToInt32(registryKey.GetValue("LoadOnAutocadStartup")));
                    registryKey.Close();
                }

                catch
                {

                }

                return bResponse;
            }
            set
            {
                try
                {
                    RegistryKey registryKey;

                    // CreateSubKey opens the key if it exists or creates the whole path if not, so
                    // the first write for a version also creates its key. Errors are swallowed.
                    registryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryRoot + AcadProductVersion + "\\" + AdnProductLocalizationKey);
                    registryKey.SetValue("LoadOnAutocadStartup", value, RegistryValueKind.DWord);
                    registryKey.Flush();
                    registryKey.Close();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Opens the main customization file named by the MENUNAME system variable. For each
        /// workspace whose ribbon has no reference to the clash tab, it loads the tab source by
        /// alias from the partial file and merges it in.
        /// </summary>
        internal static void AddRibbonTabToWorkspaces()
        {

            string sCurrentLocalCuiFilename = (string)acadApp.GetSystemVariable("MENUNAME");

            CustomizationSection cs = new CustomizationSection((string)acadApp.GetSystemVariable("MenuName"));

            PartialCuiFileCollection pcfc = cs.PartialCuiFiles;

            foreach (Workspace ws in cs.Workspaces)
            {
                if (ws.WorkspaceRibbonRoot.FindTabReference(ClashTabName, ClashTabAlias) == null)
                {
                    // The partial file is opened again for every workspace that lacks the tab, and
                    // the tab is looked up by alias only.
                    RibbonTabSource rts = new CustomizationSection(CuiFilePrefix + CuiFileSuffix).MenuGroup.RibbonRoot.FindTabWithAlias(ClashTabAlias);

                    ICollection rc = cs.MergeOrAddTabToWorkspace(ws, rts);

                    // Saving and ReloadAllMenus run only when the merge actually changed the
                    // section. They can run once per updated workspace.
                    if (cs.IsModified)
                    {
                       bool bSave = cs.Save();

                       Autodesk.AutoCAD.ApplicationServices.Application.ReloadAllMenus();
                    }
                }
            }
        }
    }

    #endregion
}
