using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;


using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls.ViewModels;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using System.Security.Permissions;
using UserControl = System.Windows.Controls.UserControl;

namespace Brasatro.Talsavio.CMSGlobal.Controls
{
    //The WPF Palette Gui
   
    public partial class ClashPaletteGui : UserControl, INotifyPropertyChanged, IPaletteSet
    {
        #region Custom Events

        /// <summary>
        /// The OnVisibilityChanged event passes notification when the control has been seen.
        /// It's used so that elements that must run in a GUI fashion can be started/stopped
        /// </summary>
        public event ControlEventHandler OnVisibilityChanged
        {
            add { visibilityChangedHandler += value; }
            remove { visibilityChangedHandler -= value; }
        }

        /// <summary>
        /// The OnViewResetClicked event passes notification when the Reset View button is clicked,
        /// </summary>
        public event ClashPropertyEventhandler OnViewResetClicked
        {
            add { viewResetClickedHandler += value; }
            remove { viewResetClickedHandler -= value; }
        }

        /// <summary>
        /// The OnXrefLoadChanged event passes notification when the Xref loader has loaded or unloaded an xref,
        /// </summary>

        public event ClashPropertiesEventhandler OnXrefLoadChanged
        {
            add { xrefLoadChangedHandler += value; }
            remove { xrefLoadChangedHandler -= value; }
        }


        /// <summary>
        /// The OnXrefRequestLoadStatus event is called when it is missing a 
        /// xref needed by clicking from the palette.  The host must respond by setting bool using LoadXref,
        /// </summary>
        public event ClashPropertiesEventhandler OnXrefRequestLoadStatus
        {
            add { xrefRequestLoadStatusHandler += value; }
            remove { xrefRequestLoadStatusHandler -= value; }
        }
        #endregion

        #region Data Context Management
        /// <summary>
        /// The viewmodel requires a specific validation.  In the case of Revit, the context is changed when simply showing
        /// the Gui in a revit palette.  To deal with this issue, this handles the errant context change and redirects the
        /// context change back.  This must be handled to prevent it from updating the viewmodel in this circumstance
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ClashPaletteGui_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every second DataContextChanged is swallowed: the flag set at the end of a handled
            // change makes the next change return early and clear the flag. This undoes the host's
            // redirect of the context when the palette is shown, but it also means a real change
            // that follows immediately is ignored.
            if (isInitialized)
            {
                isInitialized = false;
                return;
            }

            // Detaching may throw if the old context is not a ClashTestViewModel; the exception is
            // swallowed so attaching to the new context still runs.
            try
            {
                // Handlers are detached from the view model before re-attaching, so repeated
                // context changes never leave the same handler subscribed twice and never raise
                // the host events twice.
                if (DataContextViewModel != null)
                {
                    DataContextViewModel.PropertyChanged -= DataContextViewModel_PropertyChanged;
                    DataContextViewModel.OnOpenComplete -= DataContextViewModel_OnOpenComplete;
                    (this.DataContext as ClashTestViewModel).OnXrefLoadedChanged -= ClashPaletteGui_OnXrefLoadedChanged;
                    (this.DataContext as ClashTestViewModel).OnXrefRequestLoadStatus -= ClashPaletteGui_OnXrefRequestLoadStatus;
                }
            }
            catch { }

            try
            {
                if (this.DataContext != null)
                {
                    DataContextViewModel.PropertyChanged += DataContextViewModel_PropertyChanged;
                    DataContextViewModel.OnOpenComplete += DataContextViewModel_OnOpenComplete;
                    (this.DataContext as ClashTestViewModel).OnXrefLoadedChanged += ClashPaletteGui_OnXrefLoadedChanged;
                    (this.DataContext as ClashTestViewModel).OnXrefRequestLoadStatus += ClashPaletteGui_OnXrefRequestLoadStatus;
                }
            }
            catch { }

            // Set only after a handled change, so the very next change is treated as the
            // redirected one and skipped.
            isInitialized = true;

            if (dataContextChangedHandler != null)
            {
                dataContextChangedHandler(sender, e);
            }
        }

        /// <summary>
        /// Raised when a clicked clash needs an xref that is not loaded; hosts subscribed through
        /// OnXrefRequestLoadStatus receive it.
        /// </summary>
        void ClashPaletteGui_OnXrefRequestLoadStatus(object sender, ClashPropertiesEventArgs e)
        {
            // added try because sometimes this is removed/re-added in the  datacontextchanged ( and other places) and could throw an error as a result
            if (xrefRequestLoadStatusHandler != null)
            {
                // The loaded-changed relay is detached while the host answers the load request, so
                // any load the host performs during the callback is not also reported through
                // OnXrefLoadChanged; it is re-attached afterwards.
                try
                {
                    (this.DataContext as ClashTestViewModel).OnXrefLoadedChanged -= ClashPaletteGui_OnXrefLoadedChanged;
                }
                catch { }
                // Only runs when a host has subscribed to OnXrefRequestLoadStatus; with no
                // subscriber the relay is left attached and nothing is raised.
                xrefRequestLoadStatusHandler(sender, e);
                (this.DataContext as ClashTestViewModel).OnXrefLoadedChanged += ClashPaletteGui_OnXrefLoadedChanged;
            }
        }

        void ClashPaletteGui_OnXrefLoadedChanged(object sender, ClashPropertiesEventArgs e)
        {
            if (xrefLoadChangedHandler != null)
            {
                xrefLoadChangedHandler(sender, e);
            }
        }

        void DataContextViewModel_OnOpenComplete(object sender, ClashPropertiesEventArgs e)
        {

            if (clashOpenComplete != null)
            {
                clashOpenComplete(sender, e);
            }
        }


        // This is intended to observe when properties change and make the appropriate callback
        // This method observes when properties change in the underlying viewmodel
        void DataContextViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reload-complete is unsubscribed and then resubscribed so that a test reload leaves
            // exactly one subscription no matter how often ClashResults is raised.
            if (e.PropertyName == "ClashResults")
            {
                try
                {
                    this.DataContextViewModel.OnReloadComplete -= DataContextViewModel_OnReloadComplete;
                }
                catch { }
                // Hosts are only told about a test change when a test is selected; the indices
                // come from the controls, so either can be -1 when nothing is selected.
                if (clashTestChangedHandler != null)
                {
                    if (DataContextViewModel.SelectedClashTest != null)
                    {
                        ClashPropertyEventArgs e2 = new ClashPropertyEventArgs();
                        e2.SelectedClashTestIndex = ClashTestComboBox.SelectedIndex;
                        e2.SelectedResultIndex = this.ClashListView.SelectedIndex;
                        e2.FilterStatus = DataContextViewModel.SelectedClashTest.FilterStatus;
                        e2.ClashTestFile = DataContextViewModel.ClashResults.ClashTestFile;

                        // Now call back with the ClashPropertyEventArgs check for null since not everyone may have hooked this event
                        clashTestChangedHandler(this, e2);
                    }
                }
                try
                {
                    this.DataContextViewModel.OnReloadComplete += DataContextViewModel_OnReloadComplete;
                }
                catch { }
            }
            else if (e.PropertyName == "IsolateClash")
            {
                if (isolateClashChangedHandler != null)
                {
                    ClashPropertyEventArgs e2 = new ClashPropertyEventArgs();
                    e2.Value = DataContextViewModel.IsolateClash;
                    // Now call back with the ClashPropertyEventArgs check for null since not everyone may have hooked this event
                    isolateClashChangedHandler(this, e2);
                }
            }
            else if (e.PropertyName == "SingleViewport")
            {
                if (viewToggleChangedHandler != null)
                {
                    ClashPropertyEventArgs e2 = new ClashPropertyEventArgs();
                    e2.Value = DataContextViewModel.SingleViewport;
                    // Now call back with the ClashPropertyEventArgs check for null since not everyone may have hooked this event
                    viewToggleChangedHandler(this, e2);
                }
            }
            else if (e.PropertyName == "ToggleGlyphs")
            {
                if (toggleGlyphsChangedHandler != null)
                {
                    ClashPropertyEventArgs e2 = new ClashPropertyEventArgs();
                    e2.Value = DataContextViewModel.ToggleGlyphs;
                    // Now call back with the ClashPropertyEventArgs check for null since not everyone may have hooked this event
                    toggleGlyphsChangedHandler(this, e2);
                }
            }
            else if (e.PropertyName == "FilterStatus")
            {
                // no need to make the filter event externally visible
            }
            else if (e.PropertyName == "StatusPropertyPlaceholder")
            {
                // Only a clash with status New shows the comment hint tooltip. A new MouseLeave
                // handler is attached on every change, and the handler removes itself when the
                // mouse leaves.
                if (((ClashResult)this.propertyGrid.SelectedObject).ResultStatus == ClashReports.Status.New)
                {
                    // The grid is refreshed when the mouse leaves the property item, so the edited
                    // status shows without re-selecting the clash.
                    this.propertyGrid.SelectedPropertyItem.MouseLeave += new System.Windows.Input.MouseEventHandler(SelectedPropertyItem_MouseLeave);
                    ToolTip _Tooltip = new ToolTip();
                    this.propertyGrid.SelectedPropertyItem.ToolTip = _Tooltip;
                    _Tooltip.ToolTipOpening += new ToolTipEventHandler(_Tooltip_ToolTipOpening);
                    _Tooltip.ToolTipClosing += new ToolTipEventHandler(_Tooltip_ToolTipClosing);
                    _Tooltip.Content = "Double-click to enter or modify the status comment";
                    _Tooltip.IsOpen = true;
                }
            }
            else if (e.PropertyName == "SelectedClash")
            {
                HookSelectedClash(DataContextViewModel.PreviousClash, false);
                HookSelectedClash(DataContextViewModel.SelectedClash, true);
                if (clashSelectionChangedHandler != null)
                {
                    ClashPropertyEventArgs e2 = new ClashPropertyEventArgs();
                    e2.ClashName = DataContextViewModel.SelectedClash.Name;
                    e2.Point = DataContextViewModel.SelectedClash.Location.ClashPointLocation;
                    e2.Value = DataContextViewModel.SelectedClash; //Pass the selected clash
                    e2.SelectedResultIndex = this.ClashListView.SelectedIndex;
                    e2.ClashType = this.ClashTestComboBox.Text; //Clash test type
                    // With no previous clash the host receives an empty name rather than null.
                    if (DataContextViewModel.PreviousClash == null) //Previous clash
                    {
                        e2.PreviousClashName = string.Empty;
                    }
                    else
                    {
                        e2.PreviousClashName = DataContextViewModel.PreviousClash.Name;
                    }
                    // Each clash has exactly two objects, indexed 0 and 1. When their names
                    // differ, one object belongs to an xref. For example, with ActiveModelName
                    // "A.dwg" and objects named "a.dwg" and "B.dwg", the comparison is
                    // case-insensitive, so object 1 is the xref and XrefPath and XRefFile come
                    // from it. Both values are upper-cased.
                    if (DataContextViewModel.SelectedClash.ClashObjects[0].Name != DataContextViewModel.SelectedClash.ClashObjects[1].Name)
                    {
                        if (DataContextViewModel.SelectedClash.ClashObjects[0].Name.ToUpper() == ActiveModelName.ToUpper())
                        {
                            e2.XrefPath = DataContextViewModel.SelectedClash.ClashObjects[1].Path.ToUpper();
                            e2.XRefFile = DataContextViewModel.SelectedClash.ClashObjects[1].Name.ToUpper();
                        }
                        else
                        {
                            e2.XrefPath = DataContextViewModel.SelectedClash.ClashObjects[0].Path.ToUpper();
                            e2.XRefFile = DataContextViewModel.SelectedClash.ClashObjects[0].Name.ToUpper();
                        }
                        // ClashObjectsInModel is true only when both objects share a name, meaning
                        // no xref has to be loaded to show the clash.
                        e2.ClashObjectsInModel = false;
                    }
                    else
                    {
                        e2.ClashObjectsInModel = true;
                    }


                    // Now call back with the ClashPropertyEventArgs check for null since not everyone may have hooked this event
                    try
                    {
                        // The selected clash itself is passed as sender. A host that throws
                        // ClashObjectNotInCurrentModel has that exception absorbed here; other
                        // exceptions still reach the caller.
                        clashSelectionChangedHandler(DataContextViewModel.SelectedClash, e2);
                    }
                    catch (ClashObjectNotInCurrentModel)
                    {
                        //We should still catch it here though, 
                        //so the program doesn't crash upon clash changed.
                    }
                }
            }
        }

        void DataContextViewModel_OnReloadComplete(object sender, ClashPropertiesEventArgs e)
        {
            propertyGrid.Update();
        }

        void SelectedPropertyItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.propertyGrid.SelectedPropertyItem.MouseLeave -= new System.Windows.Input.MouseEventHandler(SelectedPropertyItem_MouseLeave);
            propertyGrid.Update();
        }

        void _Tooltip_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
        }

        /// <summary>
        /// Closing the tooltip refreshes the grid and clears the grid-level tooltip.
        /// </summary>
        void _Tooltip_ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            propertyGrid.Update();
            this.propertyGrid.ToolTip = null;
        }

        /// <summary>
        /// Initializes the this, both the configuration settings
        /// as well as the context used for data bindings (the important thing)
        /// </summary>
        public void InitializeData()
        {
            #region Init

            // Any failure during setup is swallowed, so the palette can be left with no data
            // context; IsPaletteEnabled then reports false.
            ClashTestCollection clashTests = null;
            try
            {
                // Configuration is read for the active model before the test collection is built
                // from it.
                Configuration.GetFields(ActiveModelName);
                // /Here we initialize the list of clash tests and set the viewmodel as the datacontext
                base.DataContextChanged += new DependencyPropertyChangedEventHandler(ClashPaletteGui_DataContextChanged);
                clashTests = new ClashTestCollection(Configuration);
                clashTests.ActiveModelName = ActiveModelName;
                
                // This assignment is the first handled context change; it subscribes the view
                // model's events and arms the skip flag.
                this.DataContext = new ClashTestViewModel(clashTests,ActiveModelName);
                RaisePropertyChanged(this, "this");



            }
            catch { }

            #endregion
        }

        #endregion

        #region Properties

        /// <summary>
        /// These pass-through properties cast DataContext directly, so they throw if they are used
        /// before InitializeData has set the view model.
        /// </summary>
        public bool IsModelSpaceActive
        {
            get
            {
                return (this.DataContext as ClashTestViewModel).IsModelSpaceActive;
            }
            set
            {
                (this.DataContext as ClashTestViewModel).IsModelSpaceActive = value;
            }
        }

        public bool AutoloadXrefs
        {
            get
            {
                return (this.DataContext as ClashTestViewModel).EnableXrefLoad;
            }
            set
            {
                (this.DataContext as ClashTestViewModel).EnableXrefLoad = value;
            }
        }

        public bool EnableClashIsolation
        {
            get
            {
                return (this.DataContext as ClashTestViewModel).EnableClashIsolation;
            }
            set
            {
                (this.DataContext as ClashTestViewModel).EnableClashIsolation = value;
            }
        }

        public string CallingApplicationName
        {
            get
            {
                // This value is static on ClashResultsBase, so setting it affects every palette
                // instance.
                return ClashResultsBase.CallingProgram;
            }
            set
            {
                ClashResultsBase.CallingProgram = value;
            }
        }

        public bool IsSaving
        {
            get
            {
                return DataContextViewModel.IsSaving;
            }
            set
            {
                DataContextViewModel.IsSaving = value;
            }
        }

        public ClashTestObject SelectedClashTestObject
        {
            get
            {
                return DataContextViewModel.SelectedClashTestObject;
            }
        }

        /// <summary>
        /// Returns the default FilterStatus when there is no view model or no selected test; a set
        /// in that state is ignored.
        /// </summary>
        public FilterStatus SelectedFilterStatus
        {
            get
            {
                if (DataContextViewModel != null && DataContextViewModel.SelectedClashTest != null)
                {
                    return DataContextViewModel.SelectedClashTest.FilterStatus;
                }
                return default(FilterStatus);
            }
            set
            {
                if (DataContextViewModel != null)
                {
                    if (DataContextViewModel.SelectedClashTest != null)
                    {
                        DataContextViewModel.SelectedClashTest.FilterStatus = value;
                    }
                }
            }
        }

        /// <summary>
        /// False until a data context exists.
        /// </summary>
        public bool IsPaletteEnabled
        {
            get
            {
                if (this.DataContext == null)
                {
                    return false;
                }
                return DataContextViewModel.IsPaletteEnabled;
            }
        }

        public ClashTestViewModel ClashTestListViewModel
        {
            get
            {
                return clashTestListViewModel;
            }
            set
            {
                clashTestListViewModel = value;
            }
        }

        public string ConfigurationFile
        {
            get
            {
                string fileName;
                // Any read failure is reported as an empty file name rather than thrown.
                try
                {
                    fileName = (string)this.GetValue(ConfigurationFileProperty);
                }
                catch
                {
                    fileName = string.Empty;
                }
                return fileName;
            }
            set
            {
                // Settings are recreated only when the name differs, so assigning the same file
                // again keeps the current settings object.
                if (configurationSettings == null || configurationSettings.FileName != value)
                {
                    configurationSettings = new ConfigurationSettings(value);
                    this.SetValue(ConfigurationFileProperty, value);
                }
            }
        }

        public ClashResults CurrentClashTest
        {
            get
            {
                return clashResults;
            }
            set
            {
                clashResults = value;
            }
        }

        #endregion
    }
}
