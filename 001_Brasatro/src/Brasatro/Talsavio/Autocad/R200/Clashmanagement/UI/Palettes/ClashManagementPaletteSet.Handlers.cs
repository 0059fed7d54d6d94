/*
 * Handles events and exposes settings for the clash management palette. Most properties read or
 * write flags on clashViewerControl, Xrefs or MyCommands.ClashTagger, and their getters return
 * false if reading throws. AttachXrefsOnIdle attaches the xrefs listed by the selected clash test
 * and writes per-path failures to a log in TEMP. Loading the model collection refreshes clashes
 * and, with a valid DataManagement license, subscribes OnDatabaseBeginSave; committing refreshes
 * again and unsubscribes it. Setting Visible reconfigures document events and raises
 * clashViewerVisibilityChangedHandler, and OnViewerVisibilityChanged disposes the ClashTagger when
 * the viewer is hidden.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.Objects;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using ClashEditor;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    /// <summary>
    /// Represents a ClashManagementPaletteSet.
    /// </summary>
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        #region Public Methods
        /// <summary>
        /// The body is empty, so calling this with any arguments changes nothing.
        /// </summary>
        public void RefreshData(string sFileName, int iClashTextIndex, int iClashResultIndex, bool _bisOpening, bool bUpdatingReportFolder)
        {
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Shares its backing flag with the clash viewer control's EnableClashIsolation. The getter
        /// returns false if reading it throws, for example when the control is null. The setter
        /// writes the flag with no guard.
        /// </summary>
        public bool TemporarilyDisableIsolation
        {
            get
            {
                bool _Status;
                try
                {
                    _Status = clashViewerControl.EnableClashIsolation;
                }
                catch
                {
                    _Status = false;
                }
                return _Status;
            }
            set
            {
                clashViewerControl.EnableClashIsolation = value;
            }
        }

        /// <summary>
        /// The getter reads Xrefs.AutoLoadXrefs, not the control's AutoloadXrefs flag. The setter
        /// does nothing for an unnamed drawing; otherwise it runs an xref attach pass straight away
        /// instead of waiting for an idle event.
        /// </summary>
        public bool AutoLoadXrefs
        {
            get
            {
                bool _Status;
                try
                {
                    _Status = Xrefs.AutoLoadXrefs;
                }
                catch
                {
                    _Status = false;
                }
                return _Status;
            }
            set
            {
                if (!MyCommands.ActiveDocument.IsNamedDrawing)
                {
                    return;
                }

                if (clashViewerControl != null)
                {
                    // The control's flag is set before the attach pass, which reads
                    // Xrefs.AutoLoadXrefs and needs a selected clash test.
                    clashViewerControl.AutoloadXrefs = value;
                    AttachXrefsOnIdle(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// The getter reads the ClashTagger, while the setter compares against and writes the
        /// viewer control's flag, so the two sides can differ.
        /// </summary>
        public bool EnableClashIsolation
        {
            get
            {
                bool _Status;
                try
                {
                    _Status = MyCommands.ClashTagger.EnableClashIsolation;
                }
                catch
                {
                    _Status = false;
                }
                return _Status;
            }
            set
            {
                // When the value already matches the control's flag, the write is skipped.
                if (value == clashViewerControl.EnableClashIsolation)
                {
                    return;
                }

                else if (clashViewerControl != null)
                {
                    clashViewerControl.EnableClashIsolation = value;
                }
            }
        }
        #endregion

        #region Event Handlers

        #region Database Related

        /// <summary>
        /// When the guard fails, the method returns while still subscribed to Application.Idle, so
        /// it tries again on a later idle event. Once the guard passes, it unsubscribes before
        /// doing any work, so each subscription does at most one attach pass. Failures for single
        /// paths are logged and do not stop the loop.
        /// </summary>
        private void AttachXrefsOnIdle(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    // Skips when there is no active document or the drawing is unnamed. It also
                    // skips when the palette is disabled but visible. Any exception while checking
                    // counts as a skip.
                    if (MyCommands.ActiveDocument == null ||
                        !MyCommands.ActiveDocument.IsNamedDrawing ||
                        (!clashViewerControl.IsPaletteEnabled && clashViewerControl.IsVisible))
                    {
                        return;
                    }
                }
                catch
                {
                    return;
                }

                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new EventHandler(AttachXrefsOnIdle);
                if (clashViewerControl.DataContextViewModel.SelectedClashTest.ClashResultsList.HasXrefs)
                {
                    // When the clash test has xrefs but auto-loading is off, temporary xrefs are
                    // detached instead of attached.
                    if (!Xrefs.AutoLoadXrefs)
                    {
                        Xrefs.DetachTemporaryXrefs();
                        return;
                    }

                    // The log path is TEMP plus \Xrefs.Log. StreamWriter(string) overwrites an
                    // existing file, so the log holds only the last pass.
                    string _XrefLog = Environment.GetEnvironmentVariable(Constants.TEMP) + @"\Xrefs.Log";
                    using (StreamWriter _XrefLogFile = new StreamWriter(_XrefLog))
                    {
                        ObjectId xrefId = ObjectId.Null;
                        bool isXrefLoaded = false;
                        bool isXrefNotFound = false;
                        int i = 0;
                        string sFullPath = "";
                        try
                        {
                            for (i = 0; i < clashViewerControl.DataContextViewModel.SelectedClashTest.ClashResultsList.XrefList.Count; i++)
                            {
                                // Each path has its own try block, so one path that fails to
                                // attach is logged and the next path is still processed.
                                try
                                {
                                    sFullPath = clashViewerControl.DataContextViewModel.SelectedClashTest.ClashResultsList.XrefList[i];
                                    // Only paths that CheckXrefExists reports as missing are
                                    // attached. The loaded flag and xref id it returns are
                                    // passed straight to AttachXref.
                                    if (Xrefs.CheckXrefExists(sFullPath, out xrefId, out isXrefLoaded, out isXrefNotFound) == false)
                                    {
                                        // The collection is created lazily from the Xrefs
                                        // document's name before the first attach, and it is
                                        // reused after that.
                                        if (ClashPluginHelper.AttachedXrefs == null)
                                        {
                                            ClashPluginHelper.AttachedXrefs =
                                                new XrefCollection(Xrefs.Document.Name);
                                        }
                                        Xrefs.AttachXref(sFullPath, isXrefLoaded, xrefId);
                                    }
                                }
                                catch (Autodesk.AutoCAD.Runtime.Exception exe)
                                {
                                    _XrefLogFile.WriteLine(@"Runtime.Exception error: " + exe.Message);
                                }
                                catch (Exception exe)
                                {
                                    _XrefLogFile.WriteLine(@"Exception error: " + exe.Message);
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch (Exception ex)
            {
                //Error
                throw ex;
            }
        }

        #endregion

        #region "Document handlers"

        private void OnDatabaseToBeDestroyed(object sender, EventArgs e)
        {
        }

        private void OnDocumentBeginClose(object sender, DocumentBeginCloseEventArgs e)
        {
        }

        private void OnDocumentDestroyed(object sender, DocumentDestroyedEventArgs e)
        {
        }

        /// <summary>
        /// Any change to the document collection hides the palette. Through the Visible setter,
        /// this reconfigures document events and raises the visibility handler, but only if the
        /// palette was visible.
        /// </summary>
        private void OnDocumentCollectionChanged(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                Visible = false;
            }
            catch (Exception ex)
            {
                //Error
                throw ex;
            }
        }

        private void OnDocumentSwitched(object sender, EventArgs e)
        {
        }

        #endregion

        #region "Approval Settings handlers"

        /// <summary>
        /// A change is handled as a commit: OnModelCollectionCommitted receives the current Models
        /// and a new, empty event args object.
        /// </summary>
        private void OnModelCollectionChanged(object sender, EventArgs e)
        {
            try
            {
                ModelCollectionEventArgs args = new ModelCollectionEventArgs();
                OnModelCollectionCommitted(Models, args);
            }
            catch (Exception ex)
            {
                //Error
                throw ex;
            }
        }

        /// <summary>
        /// ClashTestException is rethrown and all other exceptions are discarded. The finally block
        /// still loads the license and can subscribe the save handler even when an exception is
        /// rethrown.
        /// </summary>
        private void OnModelCollectionLoaded(ModelCollection sender, ModelCollectionEventArgs e)
        {
            try
            {
                // ModelSpaceActive is true only when TILEMODE equals 1 (model space).
                ModelSpaceActive = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(StringConstants.TilemodeVariable)) == 1;
                // Passes true for an unnamed drawing and false for a named one.
                RefreshClashes(!MyCommands.ActiveDocument.IsNamedDrawing);
            }
            catch (ClashTestException ex)
            {
                throw ex;
            }
            catch
            {
            }
            finally
            {
                InitializeLicense.Load();
                if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.DataManagement, true))
                {
                    if (MyCommands.ActiveDocument.IsNamedDrawing)
                    {
                        // The handler is removed before it is added, so repeated loads leave a
                        // single BeginSave subscription. Removing a handler that is not subscribed
                        // has no effect.
                        MyCommands.ActiveDocument.Database.BeginSave -= new DatabaseIOEventHandler(OnDatabaseBeginSave);
                        MyCommands.ActiveDocument.Database.BeginSave += new DatabaseIOEventHandler(OnDatabaseBeginSave);
                    }
                }
            }
        }

        /// <summary>
        /// Errors from Commit or CancelLoad are discarded so the refresh still runs. Unsubscribing
        /// OnDatabaseBeginSave undoes the subscription made in OnModelCollectionLoaded.
        /// </summary>
        private void OnModelCollectionCommitted(ModelCollection sender, ModelCollectionEventArgs e)
        {
            try
            {
                Commit();
                CancelLoad();
            }
            catch { }

            try
            {
                //Reset Table's Grid Columns
                RefreshClashes(true);

                if (MyCommands.ActiveDocument.IsNamedDrawing)
                {
                    MyCommands.ActiveDocument.Database.BeginSave -= new DatabaseIOEventHandler(OnDatabaseBeginSave);
                }
            }
            catch { }//Error
        }

        #endregion

        #region "Property changed handlers"
        /// <summary>
        /// Only the EnableClashIsolation property triggers a regen. If the regen throws
        /// ClashProcessingException, its PermanentlyDisable flag decides which isolation setting on
        /// the plugin palette is set to false. Other exceptions pass through.
        /// </summary>
        private void OnViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == @"EnableClashIsolation")
            {
                try
                {
                    Interface.View.Regen();
                }
                catch (ClashProcessingException ex)
                {
                    if (ex.PermanentlyDisable)
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    else
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                }
            }
        }
        #endregion

        #region "clashpalette view change states"

        private void OnPaletteSizeChanged(object sender, PaletteSetSizeEventArgs e)
        {
        }

        private void OnPaletteFocused(object sender, PaletteSetFocusedEventArgs e)
        {
        }

        /// <summary>
        /// Ends the move state when a resize finishes, just as OnPaletteMoved2 does when a move
        /// finishes.
        /// </summary>
        private void OnPaletteSizeEnded(object sender, EventArgs e)
        {
            try
            {
                isMoveInProgress = false;
            }
            catch (Exception ex)
            {
                //Error
                throw ex;
            }
        }

        /// <summary>
        /// Method to capture move event
        /// </summary>
        private void OnPaletteMoved2(object sender, Autodesk.AutoCAD.Windows.PaletteSetMoveEventArgs e)
        {
            try
            {
                isMoveInProgress = false;
            }
            catch (Exception ex)
            {
                //Error
                throw ex;
            }
        }

        /// <summary>
        /// The getter passes through to the base, and the setter adds side effects only when the
        /// value actually changes.
        /// </summary>
        public override bool Visible
        {
            get
            {
                try
                {
                    return base.Visible;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            set
            {
                ClashViewerEventArgs me = null;
                try
                {
                    try
                    {
                        // An unchanged value returns early, so document events are not
                        // reconfigured and clashViewerVisibilityChangedHandler is not raised. A failure while
                        // reading the current state is ignored and the change goes ahead.
                        if (base.Visible == value)
                        {
                            return;
                        }
                    }
                    catch { }

                    // Document event handling is configured for the new state before the base
                    // palette is shown or hidden. Listeners are notified only after both steps.
                    ConfigureDocumentEvents(value);
                    base.Visible = value;
                    if (clashViewerVisibilityChangedHandler != null)
                    {
                        me = new ClashViewerEventArgs();
                        me.Visible = value;
                        clashViewerVisibilityChangedHandler(this, me);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion

        #region "Visibility on\off handler"
        /// <summary>
        /// Mirrors the palette's Visible state onto the viewer only when CMDDIA is 1. If the plugin
        /// palette is loaded and the viewer was hidden, the ClashTagger is disposed and IsLoaded is
        /// cleared. A failed dispose is ignored, so IsLoaded is still cleared.
        /// </summary>
        private void OnViewerVisibilityChanged(object sender, ClashViewerEventArgs e)
        {
            try
            {
                if (Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(Constants.CMDDIA)) == 1)
                {
                    SetClashViewerVisibility(Visible);
                }
                if (!solteFen_plugin.ClashPalette.IsLoaded)
                {
                    return;
                }
                if (!e.Visible)
                {
                    try
                    {
                        MyCommands.ClashTagger.Dispose();
                    }
                    catch { }
                    solteFen_plugin.ClashPalette.IsLoaded = false;
                }
            }
            catch (Exception ex)
            {
                //Error
                throw ex;
            }
        }
        #endregion
        #endregion
    }
}
