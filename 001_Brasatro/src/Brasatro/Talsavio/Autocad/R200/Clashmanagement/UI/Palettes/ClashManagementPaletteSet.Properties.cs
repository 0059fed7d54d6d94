using System;
using System.Resources;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autocad = Autodesk.AutoCAD.ApplicationServices.Application;
using ApplicationServices = Autodesk.AutoCAD.ApplicationServices;
using Clashgui = Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Autodesk.AutoCAD.ApplicationServices;
using mgd = Autodesk.AutoCAD.ApplicationServices;
using mdg = Autodesk.AutoCAD.DatabaseServices;
using System.Runtime.InteropServices;
using System.Windows;
using Brasatro.Talsavio.CMSGlobal.Events;
using ClashEditor;
using BIMLicense = Brasatro.Talsavio.Licensing.CMSClashlicensing.InitializeLicense;
using AcWindows = Autodesk.AutoCAD.Windows;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    /// <summary>
    /// Palette available.
    /// </summary>
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the event fire when ClashTest available for this palette is unloaded.
        /// </summary>
        /// <value>
        /// The on clash test unloaded.
        /// </value>
        public event ClashViewerEventhandler OnClashTestUnloaded
        {
            add { this.clashTestUnloadedHandler += value; }
            remove { this.clashTestUnloadedHandler -= value; }
        }

        /// <summary>
        /// Gets or sets the event raised when a separate place its area changed.
        /// </summary>
        /// <value>
        /// The on area changed.
        /// </value>
        public event ClashViewerEventhandler OnAreaChanged
        {
            add { this.areaChangedHandler += value; }
            remove { this.areaChangedHandler -= value; }
        }

        /// <summary>
        /// Gets or sets the event raised when new configuration is loaded.
        /// </summary>
        /// <value>
        /// The on clash configuration changed.
        /// </value>
        public event ClashConfigEventHandler OnClashConfigurationChanged
        {
            // Configuration changes and colour changes use separate delegates. Subscribers to one
            // are not called for the other.
            add { this.clashConfigurationChangedHandler += value; }
            remove { this.clashConfigurationChangedHandler -= value; }
        }

        /// <summary>
        /// Gets or sets the event raised when the clash test color configuration has chaged.
        /// </summary>
        /// <value>
        /// The on color changed.
        /// </value>
        public event ClashConfigEventHandler OnColorChanged
        {
            add { this.colorChangedHandler += value; }
            remove { this.colorChangedHandler -= value; }
        }

        /// <summary>
        /// Gets or sets the _ highlight clash overrule.
        /// </summary>
        /// <value>
        /// The _ highlight clash overrule.
        /// </value>
        internal TransparencyOverrule _HighlightClashOverrule
        {
            get { return this.highlightClashOverrule; }
            set { this.highlightClashOverrule = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is saving.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is saving; otherwise, <c>false</c>.
        /// </value>
        public bool IsSaving
        {
            // Saving state lives in the viewer control, and the palette keeps no copy of its own.
            get { return this.clashViewerControl.IsSaving; }
            set { this.clashViewerControl.IsSaving = value; }
        }

        /// <summary>
        /// Gets or sets the status of the current filter if applied.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public Brasatro.Talsavio.CMSGlobal.ClashReports.FilterStatus SelectedFilterStatus
        {
            // Forwarded to the viewer control, so the filter status is not saved per drawing like
            // the indices are.
            get { return this.clashViewerControl.SelectedFilterStatus; }
            set { this.clashViewerControl.SelectedFilterStatus = value; }
        }

        /// <summary>
        /// Gets or sets the index of the selected clash result in cached clash tests if any.
        /// </summary>
        /// <value>
        /// The index of the selected clash result.
        /// </value>
        public int SelectedClashResultIndex
        {
            get
            {
                // -1 means no result index is stored for this drawing. Otherwise the stored record
                // is converted back to an integer.
                if (NamedObjectStorage.GetRecord(cmsResources.SEL_CLASHRESULT_SYSVAR) == null)
                    return -1;
                else
                    return Convert.ToInt32(NamedObjectStorage.GetRecord(cmsResources.SEL_CLASHRESULT_SYSVAR));
            }
            set
            {
                this.clashViewerControl.SelectedClashResultIndex = value;
                // The control is updated before the record is persisted, so both hold the new
                // index. Negative values are stored as well.
                NamedObjectStorage.SetRecord(cmsResources.SEL_CLASHRESULT_SYSVAR, value, 90);
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected clash test.
        /// </summary>
        /// <value>
        /// The index of the selected clash test.
        /// </value>
        public int SelectedClashTestIndex
        {
            get
            {
                // -1 means no test index is stored for this drawing.
                if (NamedObjectStorage.GetRecord(cmsResources.SEL_CLASHORDER_SYSVAR) == null)
                    return -1;
                else return Convert.ToInt32(NamedObjectStorage.GetRecord(cmsResources.SEL_CLASHORDER_SYSVAR));
            }
            set
            {
                // Any failure is swallowed, which leaves the selection unchanged without notice.
                try
                {
                    // Without a view model nothing happens, and the stored index keeps its
                    // previous value.
                    if (this.clashViewerControl.DataContextViewModel != null)
                    {
                        // Only a change is handled, so reselecting the current test writes
                        // nothing.
                        if (this.clashViewerControl.DataContextViewModel.SelectedClashTestIndex != value)
                        {
                        this.clashViewerControl.DataContextViewModel.SelectedClashTestIndex = value;
                        // A negative value, such as -1 for a cleared selection, updates the view
                        // model but never overwrites the stored record. If 3 is stored and -1 is
                        // assigned, the view model holds -1 while the getter still returns 3.
                        if (value > -1)
                            if (Convert.ToInt32(NamedObjectStorage.GetRecord(cmsResources.SEL_CLASHORDER_SYSVAR)) != value)
                                NamedObjectStorage.SetRecord(cmsResources.SEL_CLASHORDER_SYSVAR, value, 90);
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets or sets the configuration source.
        /// </summary>
        /// <value>
        /// The configuration source.
        /// </value>
        internal string ConfigurationFile
        {
            get
            {
                // Any failure yields an empty string. Configuration treats that as no file and
                // builds default settings.
                try
                {
                    // The drawing's own record takes precedence. The user setting is used only
                    // when the drawing has none.
                    if (NamedObjectStorage.GetRecord(cmsResources.USERCONFIG_SYSVAR) == null)
                        return Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.ConfigurationFile;
                    return NamedObjectStorage.GetRecord(cmsResources.USERCONFIG_SYSVAR).ToString();
                }
                catch { return string.Empty; }
            }

            // The user setting is saved before the drawing record is written. A drawing without
            // its own record therefore picks up the last chosen file.
            set
            {
                Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.ConfigurationFile = value;
                Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.Save();
                NamedObjectStorage.SetRecord(cmsResources.USERCONFIG_SYSVAR, value, 1);

                if (this.ClashViewer.Configuration?.FileName != value)
                {
                    this.ClashViewer.Configuration = new ConfigurationSettings(value);
                }
                try
                {
                    // The editor's data context is rebuilt only when its file name differs from
                    // the new value. It is built from ClashViewer.Configuration rather than from
                    // the path itself, and failures are ignored.
                    if (ConfigEditor.FileName != value)
                    {
                        Clashgui.ViewModels.ConfigurationDefaultViewModel viewModel =
                        new Clashgui.ViewModels.ConfigurationDefaultViewModel(ClashViewer.Configuration);
                        ConfigEditor.DataContext = viewModel;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets the configuration settings.
        /// </summary>
        /// <value>
        /// The configuration settings.
        /// </value>
        internal ConfigurationSettings Configuration
        {
            get
            {
                // The settings are created once and cached. Later changes to ConfigurationFile do
                // not replace this instance.
                if (this.configSettings == null)
                {
                    // A null or empty path selects the parameterless-default constructor instead
                    // of loading a file.
                    if (!string.IsNullOrEmpty(this.ConfigurationFile))
                        this.configSettings = new ConfigurationSettings(this.ConfigurationFile);
                    else
                        this.configSettings = new ConfigurationSettings(true);
                }

                return this.configSettings;
            }
        }

        /// <summary>
        /// Gets the license identifier.
        /// </summary>
        /// <value>
        /// The license identifier.
        /// </value>
        public static Guid PaletteId
        {
            // Each licence state has its own identifier. It is generated on first use and kept in
            // the user settings, so one state yields the same Guid in every session.
            get
            {
                // This identifier is the fallback. It is returned when loading the licence throws
                // or when no branch below matches.
                if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDLicenceError == Guid.Empty)
                    Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDLicenceError = Guid.NewGuid();

                Guid PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDLicenceError;
                try
                {
                    BIMLicense.Load();
                    // Branch order decides the result. The evaluation states are tested before
                    // floating, and validity before features. Features are tried from BIM down to
                    // Viewer, so the first tier that matches wins.
                    if (BIMLicense.IsEvaluationLicense && !BIMLicense.EvaluationExpired)
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEvalValid == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEvalValid = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEvalValid;
                    }
                    else if (BIMLicense.IsEvaluationLicense && BIMLicense.EvaluationExpired)
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEvalExpired == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEvalExpired = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEvalExpired;
                    }
                    else if (BIMLicense.IsFloatingLicense)
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDFloating == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDFloating = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDFloating;
                    }
                    else if (!BIMLicense.IsLicenseValid)
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDLicenseInvalid == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDLicenseInvalid = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDLicenseInvalid;
                    }
                    else if (BIMLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.CMSClashBIM, false))
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDBIM == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDBIM = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDBIM;
                    }
                    else if (BIMLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.CMSClashEnterprise, false))
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEnterprise == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEnterprise = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDEnterprise;
                    }
                    else if (BIMLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.CMSClashProfessional, false))
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDProfessional == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDProfessional = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDProfessional;
                    }
                    else if (BIMLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.CMSClashStandard, false))
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDStandard == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDStandard = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDStandard;
                    }
                    else if (BIMLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.CMSClashViewer, false))
                    {
                        if (Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDViewer == Guid.Empty)
                            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDViewer = Guid.NewGuid();
                        PaletteId = Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.IDViewer;
                    }
                }
                catch { }

                // This runs even after a licence failure, so any identifiers generated before the
                // exception are still persisted.
                Brasatro.Talsavio.Autocad.R200.Clashmanagement.Properties.Settings.Default.Save();
                return PaletteId;
            }
        }

        internal static string PaletteName
        {
            get
            {
                // Viewer is tested first here but last in PaletteId. A licence holding Viewer and
                // a higher feature gets the viewer name with the higher tier's identifier.
                if (BIMLicense.CheckIfFeatureIsValid(Licensing.Licensevalidation.ApplicationFeatures.CMSClashViewer, false))
                    return cmsResources.ViewerDynamicBlocksFix;
                else
                    return cmsResources.StandardDynamicBlocksFix;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is model space active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is model space active; otherwise, <c>false</c>.
        /// </value>
        internal bool ModelSpaceActive
        {
            get 
            {
                // Reports false until a view model exists. The setter likewise drops the value
                // when there is none.
                if (this.clashViewerControl.DataContextViewModel == null) return false;
                return this.clashViewerControl.DataContextViewModel.IsModelSpaceActive; 
            }
            set { if (this.clashViewerControl.DataContextViewModel != null) this.clashViewerControl.DataContextViewModel.IsModelSpaceActive = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is palette enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is palette enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool PaletteEnabled
        {
            get
            {
                // The palette counts as disabled until the view model has been created.
                if (this.clashViewerControl.DataContextViewModel == null) return false;
                return this.clashViewerControl.DataContextViewModel.IsPaletteEnabled;
            }
        }
       
        /// <summary>
        /// Gets the current view model.
        /// </summary>
        /// <value>
        /// The current view model.
        /// </value>
        internal Clashgui.ViewModels.ClashTestViewModel TestViewModel
        {
            // The control's DataContext must be a ClashTestViewModel for this cast to succeed.
            get { return (Clashgui.ViewModels.ClashTestViewModel)this.clashViewerControl.DataContext; }
        }
       
        /// <summary>
        /// Gets the model collection.
        /// </summary>
        /// <value>
        /// The model collection.
        /// </value>
        internal Brasatro.Talsavio.CMSGlobal.ClashReports.ModelCollection Models
        {
            get { return this.modelCollection; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disposing.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposing; otherwise, <c>false</c>.
        /// </value>
        internal bool IsDisposing
        {
            get { return this.disposing; }
            set { this.disposing = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is clash environment active.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is clash environment active; otherwise, <c>false</c>.
        /// </value>
        internal bool IsClashEnvironmentActive
        {
            get { return this.clashEnvironmentActive; }
            set { this.clashEnvironmentActive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is palette moving.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is palette moving; otherwise, <c>false</c>.
        /// </value>
        public bool IsPaletteMoving
        {
            get { return this.isMoveInProgress; }
            set { this.isMoveInProgress = value; }
        }

        /// <summary>
        /// Gets or sets the active tab.
        /// </summary>
        /// <value>
        /// The active tab.
        /// </value>
        public Autodesk.AutoCAD.Windows.Palette ActiveTab
        {
            get { return this.activeTabPalette; }
            set { this.activeTabPalette = value; }
        }

        /// <summary>
        /// Gets or sets the selected clash.
        /// </summary>
        /// <value>
        /// The selected clash.
        /// </value>
        public Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResult SelectedClash
        {
            get
            {
                // Requires the view model to exist. Unlike ModelSpaceActive, this property has no
                // guard for null.
                return this.clashViewerControl.DataContextViewModel.SelectedClash;
            }
            set
            {
                this.clashViewerControl.DataContextViewModel.SelectedClash = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loaded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is loaded; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoaded
        {
            // Reads and writes the isLoaded field; no other state is consulted.
            get { return this.isLoaded; }
          set { this.isLoaded = value;  }
        }
        #endregion Properties
    }
}
