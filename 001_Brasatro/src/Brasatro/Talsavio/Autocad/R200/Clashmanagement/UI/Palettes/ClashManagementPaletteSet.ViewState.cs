/*
 * Keeps the clash palette set's view state and lifecycle in step with the viewer control, the
 * configuration editor and the open AutoCAD documents. Most properties pass straight through to
 * clashViewerControl or its DataContextViewModel, while the report folder, test prefix, theme and
 * clash-type flag live in this class's own fields. ApplyIsolationSetting syncs
 * MyCommands.ClashTagger with the EnableClickAndDrag record in NamedObjectStorage. Clear detaches
 * every viewer and editor handler before it releases the palette sets, and the document handlers
 * hook per-drawing events. Nearly every member reports failures through ErrorTracker with its
 * arguments and then rethrows, while some inner steps swallow their own errors.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.CMSGlobal.Interface;
using Brasatro.Talsavio.CMSGlobal.Interface.Autocad;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using ClashEditor;
using System;
using System.Data.SqlClient;
using System.IO;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        /// <summary>
        /// Getter scans the palettes from index 0 upward and returns the first one whose PaletteSet
        /// is visible, or -1 if none is. With Count 3 and only index 1 visible it returns 1; with 0
        /// and 2 both visible it returns 0. The setter only makes the chosen palette visible and
        /// does not hide the others.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                // Both locals are declared outside the try so the catch can pass the index reached
                // to ErrorTracker.
                int selectedIndex = default;
                int index = default;
                try
                {
                    selectedIndex = -1;
                    for (index = 0; index <= Count - 1; index++)
                    {
                        if (base[index].PaletteSet.Visible)
                        {
                            selectedIndex = index;
                            return selectedIndex;
                        }
                    }

                    return selectedIndex;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, selectedIndex, index);
                    throw;
                }
            }

            set
            {
                try
                {
                    base[value].PaletteSet.Visible = true;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// The setter silently drops the value while clashViewerControl is null, so an area set
        /// before the control exists is not kept. The getter has no such check, so reading it with
        /// no control raises a NullReferenceException, which is reported and rethrown.
        /// </summary>
        public string Area
        {
            get
            {
                try
                {
                    return clashViewerControl.Area;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (clashViewerControl == null)
                    {
                        return;
                    }

                    clashViewerControl.Area = value;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Read-only pass-through to the viewer control's clash tests, with no null check on the
        /// control.
        /// </summary>
        public ClashTestCollection ClashTests
        {
            get
            {
                try
                {
                    return clashViewerControl.ClashTests;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Internal wrapper over the clashTypeIndexInvalid field; nothing here checks or changes
        /// the flag beyond storing it.
        /// </summary>
        internal bool SelectedClashTypeIndexInvalid
        {
            get
            {
                try
                {
                    return clashTypeIndexInvalid;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    clashTypeIndexInvalid = value;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Getter returns false when the viewer has no view model yet. The setter reads the view
        /// model directly, so it relies on DataContextViewModel being set. It assigns only when the
        /// value differs, so setting the current value writes nothing to the view model.
        /// </summary>
        public bool ToggleGlyphs
        {
            get
            {
                try
                {
                    if (clashViewerControl.DataContextViewModel == null)
                    {
                        return false;
                    }

                    return clashViewerControl.DataContextViewModel.ToggleGlyphs;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (clashViewerControl.DataContextViewModel.ToggleGlyphs != value)
                    {
                        clashViewerControl.DataContextViewModel.ToggleGlyphs = value;
                    }
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as ToggleGlyphs: false without a view model, and the value is written only
        /// when it changes.
        /// </summary>
        public bool SingleViewport
        {
            get
            {
                try
                {
                    if (clashViewerControl.DataContextViewModel == null)
                    {
                        return false;
                    }

                    return clashViewerControl.DataContextViewModel.SingleViewport;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (clashViewerControl.DataContextViewModel.SingleViewport != value)
                    {
                        clashViewerControl.DataContextViewModel.SingleViewport = value;
                    }
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Reports an isolated clash only when a view model exists and isolation is enabled. For
        /// example, IsolateClash true with EnableClashIsolation false reads as false. The setter
        /// writes IsolateClash without looking at EnableClashIsolation, so after setting true the
        /// getter can still return false.
        /// </summary>
        internal bool ClashIsolated
        {
            get
            {
                try
                {
                    if (clashViewerControl.DataContextViewModel == null)
                        return false;
                    if (clashViewerControl.DataContextViewModel.EnableClashIsolation == false)
                        return false;

                    return clashViewerControl.DataContextViewModel.IsolateClash;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    if (clashViewerControl.DataContextViewModel.IsolateClash != value)
                    {
                        clashViewerControl.DataContextViewModel.IsolateClash = value;
                    }
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns whatever result set the viewer control currently holds, read on each access.
        /// </summary>
        public Brasatro.Talsavio.CMSGlobal.ClashReports.ClashResults CurrentResults
        {
            get
            {
                try
                {
                    return clashViewerControl.CurrentResults;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Only stores the path in clashDataPath; the value is neither checked nor passed to the
        /// viewer control here.
        /// </summary>
        public string ClashReportFolder
        {
            get
            {
                try
                {
                    return clashDataPath;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    clashDataPath = value;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Stores the prefix as given; no trimming or validation is done.
        /// </summary>
        public string ClashTestPrefix
        {
            get
            {
                try
                {
                    return clashTestPrefixValue;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    clashTestPrefixValue = value;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }



        /// <summary>
        /// The getter returns the stored field, not the controls' own theme. The setter pushes the
        /// value to whichever of the viewer and the configuration editor exist. Any failure there
        /// is swallowed and the field is still updated, so the stored theme can differ from what a
        /// control shows.
        /// </summary>
        public bool UseDarkTheme
        {
            get
            {
                try
                {
                    return darkThemeEnabled;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            set
            {
                try
                {
                    try
                    {
                        if (clashViewerControl != null)
                        {
                            clashViewerControl.UseDarkTheme = value;
                        }

                        if (configurationEditor != null)
                        {
                            configurationEditor.UseDarkTheme = value;
                        }
                    }
                    catch
                    {
                    }

                    darkThemeEnabled = value;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the control field as is, which can be null before the palette is built or after
        /// teardown.
        /// </summary>
        public ClashPaletteGui ClashViewer
        {
            get
            {
                try
                {
                    return clashViewerControl;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the editor field as is, which can be null when no editor has been created.
        /// </summary>
        public ConfigurationEditor ConfigEditor
        {
            get
            {
                try
                {
                    return configurationEditor;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }
        }

        /// <summary>
        /// Failures while reading or writing the record are caught by the inner handler and only
        /// written to the console. Callers therefore never get an exception from storage access. A
        /// null MyCommands.ClashTagger raises a NullReferenceException, which the same inner
        /// handler prints and swallows.
        /// </summary>
        internal void ApplyIsolationSetting(bool ForceChange, bool HighlightOnly = false)
        {
            try
            {
                try
                {
                    // ClashViewerEnabled is the inverse of the stored EnableClickAndDrag record, and
                    // PointMonitorEnabled keeps a copy of it. Both are read from storage on every
                    // call, so earlier in-memory values are overwritten.
                    MyCommands.ClashTagger.ClashViewerEnabled = !Convert.ToBoolean(NamedObjectStorage.GetRecord(SettingsKeys.EnableClickAndDrag));
                    MyCommands.ClashTagger.PointMonitorEnabled = MyCommands.ClashTagger.ClashViewerEnabled;
                    // HighlightOnly only refreshes the in-memory flags and never writes storage.
                    // Otherwise the record is rewritten only when it differs from ForceChange, and
                    // the written value then equals ForceChange. For example, stored true and
                    // ForceChange false gives ClashViewerEnabled false, and false is written back.
                    // ClashViewerEnabled itself still reflects the value read before the write.
                    if (HighlightOnly == false)
                        if (Convert.ToBoolean(NamedObjectStorage.GetRecord(SettingsKeys.EnableClickAndDrag)) != ForceChange)
                        {
                            NamedObjectStorage.SetRecord(SettingsKeys.EnableClickAndDrag, MyCommands.ClashTagger.ClashViewerEnabled,
                                                   290);
                        }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, ForceChange, HighlightOnly);
                throw;
            }
        }

        /// <summary>
        /// Delegates to the viewer control; there is no null check, so a missing control ends in
        /// ErrorTracker and a rethrow.
        /// </summary>
        public void UnhighlightClashObject()
        {
            try
            {
                clashViewerControl.UnHighlightClashObject();
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this);
                throw;
            }
        }

        /// <summary>
        /// Getter returns the active model name from the Models collection.
        /// </summary>
        public string ActiveModel
        {
            get
            {
                try
                {
                    return Models.ActiveModelName;
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this);
                    throw;
                }
            }

            // The setter keeps only the file name, so "folder\Plan.dwg" becomes "Plan.dwg", and
            // assigns it only when it differs. A ClashTestException is passed on to the outer
            // handler, which reports and rethrows it. AutoCAD runtime errors and any other
            // exception are swallowed, leaving the active model unchanged without notice.
            set
            {
                try
                {
                    try
                    {
                        if (Models.ActiveModelName != Path.GetFileName(value))
                        {
                            Models.ActiveModelName = Path.GetFileName(value);
                        }
                    }
                    catch (ClashTestException ex)
                    {
                        throw ex;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception ex)
                {
                    ex.ErrorTracker(this, value);
                    throw;
                }
            }
        }

        /// <summary>
        /// Raises clashViewerClosed with fresh arguments only when there are subscribers. It
        /// neither hides nor disposes the palette set itself.
        /// </summary>
        public void Close()
        {
            ClashViewerEventArgs EventArgs = default;
            try
            {
                if (clashViewerClosed != null)
                {
                    EventArgs = new ClashViewerEventArgs();
                    clashViewerClosed(this, EventArgs);
                }
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, EventArgs);
                throw;
            }
        }

        /// <summary>
        /// Runs the model-committed handler directly, with Models as sender and the current active
        /// model as PreviousModel. Errors from that handler are only printed to the console.
        /// </summary>
        public void ClearPalette()
        {
            ModelCollectionEventArgs E = default;
            try
            {
                try
                {
                    E = new ModelCollectionEventArgs();
                    E.PreviousModel = Models.ActiveModelName;
                    OnModelCollectionCommitted(Models, E);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, E);
                throw;
            }
        }

        /// <summary>
        /// Returns at once when no palette sets remain, so calls after the first clear do nothing;
        /// that early return also skips the GC wait below. Removing handlers with newly built
        /// delegates works because C# delegates compare by method and target. Any failure, such as
        /// a null configurationEditor, stops the remaining removals without notice.
        /// </summary>
        public void Clear()
        {
            int index = default;
            try
            {
                try
                {
                    if (paletteSets.Count == 0)
                    {
                        return;
                    }

                    try
                    {
                        // Handlers are detached before the palette entries are released, so the
                        // control and editor no longer call back into this set once it is cleared.
                        clashViewerControl.DataContextChanged -= new System.Windows.DependencyPropertyChangedEventHandler(OnClashViewerDataContextChanged);

                        // Unhook event handlers
                        clashViewerControl.OnVisibilityChanged -= new Brasatro.Talsavio.CMSGlobal.Events.ControlEventHandler(OnControlVisibilityChanged);
                        // Unhook event handlers
                        clashViewerControl.OnControlLoaded -= new ClashPropertiesEventhandler(OnViewerControlLoaded);
                        // Unhook event handlers
                        clashViewerControl.OnControlUnLoaded -= new ClashPropertiesEventhandler(OnViewerControlUnloaded);
                        // Unhook event handlers
                        clashViewerControl.OnClashOpenComplete -=
                            new ClashPropertiesEventhandler(OnClashDataLoaded);
                        // Unhook event handlers
                        clashViewerControl.OnClashTestUnloaded -= new ClashPropertyEventhandler(OnControlClashTestUnloaded);
                        // Unhook event handlers
                        clashViewerControl.OnSelectedClashResultChanged -= new ClashPropertyEventhandler(OnSelectedResultChanged);
                        // Unhook event handlers
                        clashViewerControl.OnIsolateClashChanged -= new ClashPropertyEventhandler(OnClashHighlightChanged);
                        // Unhook event handlers
                        clashViewerControl.OnViewToggleChanged -= new ClashPropertyEventhandler(OnSingleViewportToggled);
                        // Unhook event handlers
                        clashViewerControl.OnToggleGlyphsChanged -= new ClashPropertyEventhandler(OnGlyphsToggled);
                        // Unhook event handlers
                        clashViewerControl.OnPurgeClashesClicked -= new ClashPropertyEventhandler(OnPurgeRequested);
                        // Unhook event handlers
                        clashViewerControl.OnResolveClashesClicked -= new ClashPropertyEventhandler(OnSaveClashResults);
                        // Unhook event handlers
                        clashViewerControl.OnSelectConfigurationClicked -= new ClashPropertyEventhandler(OnSelectConfigurationRequested);
                        // Unhook event handlers
                        clashViewerControl.OnViewResetClicked -= new ClashPropertyEventhandler(OnZoomToClash);
                        // Unhook event handlers
                        clashViewerControl.OnStatusChanged -= new ClashPropertyEventhandler(OnClashResultsChanged);
                        // Unhook event handlers
                        clashViewerControl.OnClashCommentDeleted -= new ClashCommentsEventhandler(OnCommentDeleted);
                        // Unhook event handlers
                        clashViewerControl.OnClashCommentEdited -= new ClashCommentsEventhandler(OnCommentEdited);
                        // Unhook event handlers
                        clashViewerControl.OnClashMemberSelected -= new ClashPropertyEventhandler(CnewCoordinateHandler);
                        // Unhook event handlers
                        clashViewerControl.OnClashMemberUnselected -= new ClashPropertyEventhandler(CcurrentCoordinateHandler);
                        // Unhook event handlers
                        clashViewerControl.OnClashReportFolderChanged -=
                            new ClashPropertiesEventhandler(OnReportFolderChanged);
                        // Unhook event handlers
                        clashViewerControl.OnMouseOverClashTest -= new ClashPropertyEventhandler(OnClashTestMouseOver);
                        // Unhook event handlers
                        clashViewerControl.OnMouseLeaveClashTest -= new ClashPropertyEventhandler(OnClashTestMouseLeave);
                        // Unhook event handlers
                        clashViewerControl.OnClashConfigurationChanged -= new ClashConfigEventHandler(OnConfigurationChanged);
                        // Unhook event handlers
                        clashViewerControl.OnAreaChanged -= new ClashPropertiesEventhandler(OnClashAreaChanged);
                        // Unhook event handlers
                        clashViewerControl.OnSelectedClashTestChanged -=
                            new ClashPropertyEventhandler(OnClashTestSelected);
                        // Unhook event handlers
                        configurationEditor.OnClashConfigurationChanged -= new ClashConfigEventHandler(OnConfigurationChanged);
                        // Unhook event handlers
                        configurationEditor.OnVisibilityChanged -= new Brasatro.Talsavio.CMSGlobal.Events.ControlEventHandler(OnControlVisibilityChanged);
                    }
                    catch
                    {
                    }
                    ;

                    // Each slot is set to null before the list is cleared; index sits outside the
                    // loop so ErrorTracker can report where a failure happened.
                    for (index = 0; index < paletteSets.Count; index++)
                    {
                        try
                        {
                            paletteSets[index] = null;
                        }
                        catch
                        {
                        }
                    }

                    paletteSets.Clear();
                    // Hides the palette set after its contents are gone; a NullReferenceException
                    // anywhere in this block is only printed.
                    Visible = false;
                }
                catch (NullReferenceException ex)
                {
                    Console.WriteLine(ex.Message);
                }

                GC.WaitForFullGCComplete();
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, index);
                throw;
            }
        }

        /// <summary>
        /// bClearConfig does not affect the save and is only passed to ErrorTracker on failure.
        /// </summary>
        public void ExportConfiguration(bool bClearConfig)
        {
            try
            {
                // The active configuration is saved to a file the user picks.
                Configuration.Save(true);
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, bClearConfig);
                throw;
            }
        }

        /// <summary>
        /// Forwards the cancel to the viewer control, which does the actual load handling.
        /// </summary>
        public void CancelLoad()
        {
            try
            {
                clashViewerControl.CancelLoad();
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this);
                throw;
            }
        }

        /// <summary>
        /// Does nothing when there is no control or view model. The selected test's results are
        /// saved only while the shared ClashResultsBase.SaveRequired flag is set. IsSaving is reset
        /// to false whether or not a save ran.
        /// </summary>
        public void Commit()
        {
            try
            {
                if (clashViewerControl == null || clashViewerControl.DataContextViewModel == null)
                {
                    return;
                }

                // Ensure the clash test has been saved
                if (ClashResultsBase.SaveRequired)
                    clashViewerControl.DataContextViewModel.SelectedClashTest.ClashResultsList.Save(true, false);
                clashViewerControl.IsSaving = false;
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this);
                throw;
            }
        }

        /// <summary>
        /// Disables the current dimming overrule and gives the tagger a fresh one, then disposes
        /// the tagger and sets MyCommands.ClashTagger to null. Code that later reads
        /// MyCommands.ClashTagger, such as ApplyIsolationSetting, sees null. Viewport mode and
        /// document events are switched off before the regen.
        /// </summary>
        private void ResetTransparencyOverrule(object sender, EventArgs e)
        {
            try
            {
                MyCommands.ActiveDocument.Editor.WriteMessage("\nSetting isolation back to ");
                MyCommands.ClashTagger.DimmingOverrule.EnableOverrule(false, false);
                MyCommands.ClashTagger.DimmingOverrule = new Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.TransparencyOverrule();
                MyCommands.ClashTagger.Dispose();
                MyCommands.ClashTagger = null;

                ClashPluginHelper.SetViewportMode(false, true);

                ConfigureDocumentEvents(false);

                // Force current viewport to be redrawn
                try
                {
                    Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.View.Regen();
                }
                catch (ClashProcessingException ex)
                {
                    if (ex.PermanentlyDisable)
                    {
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Keeps the active model name equal to the active document's file name, writing only on
        /// change. Unlike the ActiveModel setter, no exception is swallowed here.
        /// </summary>
        private void OnDocumentActivated3(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                if (Models.ActiveModelName != Path.GetFileName(MyCommands.ActiveDocument.Name))
                {
                    Models.ActiveModelName = Path.GetFileName(MyCommands.ActiveDocument.Name);
                }
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// isClosing is set first, so it is already true while Close raises clashViewerClosed and
        /// while Dispose(true) runs.
        /// </summary>
        private void OnApplicationClosing(object sender, EventArgs e)
        {
            try
            {
                isClosing = true;
                Close();
                Dispose(true);
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Only marks the palette set as closing; no teardown happens here.
        /// </summary>
        private void MarkClosing(object sender, EventArgs e)
        {
            try
            {
                isClosing = true;
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Drops the OnDocumentActivated2 deactivation handler, ignoring any error, then hooks the
        /// new document's events. Handlers are added with += and never removed here, so running
        /// this twice for one document attaches each one twice.
        /// </summary>
        private void SubscribeDocumentEvents(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDeactivated -= OnDocumentActivated2;
                }
                catch
                {
                }

                e.Document.EndDwgOpen += OnDrawingOpened;

                // BeginDocumentClose gets two handlers, this one and OnDocumentBeginClose2 below,
                // both subscribed on every call.
                e.Document.BeginDocumentClose += OnDocumentBeginClose;

                // Save notifications are hooked only when the concurrent CMS licence feature
                // checks as valid; other documents never get these two handlers.
                if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.Concurrent_CMS, true))
                {
                    e.Document.Database.SaveComplete += OnDatabaseSaveComplete;
                    e.Document.Database.BeginSave += OnDatabaseBeginSave;
                }

                e.Document.CommandWillStart += OnCommandWillStart;
                e.Document.CloseWillStart += OnModelCollectionChanged;
                e.Document.BeginDocumentClose += OnDocumentBeginClose2;

                e.Document.Database.DatabaseToBeDestroyed += OnDatabaseToBeDestroyed;
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Always sets awaitingNamedDrawing, whatever the drawing is. It checks
        /// MyCommands.ActiveDocument rather than the sender, and only a drawing that is not yet
        /// named gets AttachXrefsOnIdle on the application Idle event.
        /// </summary>
        private void OnDrawingOpened(object sender, DrawingOpenEventArgs e)
        {
            try
            {
                awaitingNamedDrawing = true;

                if (!MyCommands.ActiveDocument.IsNamedDrawing)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += AttachXrefsOnIdle;
                }
            }
            catch (Exception ex)
            {
                ex.ErrorTracker(this, sender, e);
                throw;
            }
        }
    }
}
