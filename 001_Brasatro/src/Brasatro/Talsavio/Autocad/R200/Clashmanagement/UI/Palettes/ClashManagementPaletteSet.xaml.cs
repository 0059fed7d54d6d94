/*
 * These are the palette set's event handlers, which tie clash viewer UI events to AutoCAD drawing
 * state. They refresh and zoom the viewer, highlight clashes, store the selection and highlight
 * settings in NamedObjectStorage records, and load xrefs and the stored selection when clash data
 * arrives. Document and application event subscriptions are removed again when documents change
 * and when the palette is disposed. The stored selected-result record is shared:
 * OnSelectedResultChanged writes it and OnClashDataLoaded reads it back. Most members wrap their
 * body in a try whose catch logs through ExceptionLogger with the arguments and rethrows, while
 * inner catch blocks silently drop failures from steps treated as optional.
 */
using Autodesk.AutoCAD.Geometry;
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Configuration;
using Brasatro.Talsavio.CMSGlobal.Controls;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface;
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using ClashEditor;
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AppException = Autodesk.AutoCAD.Runtime.Exception;
using Exception = System.Exception;
using SystemException = System.SystemException;

namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    /// <summary>
    /// ClashManagementPaletteSet
    /// </summary>
    /// 
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        /// <summary>
        /// Refreshes the viewer and then marks the results as needing a save. If Refresh throws,
        /// SaveRequired keeps its previous value, and the exception is logged with sender and
        /// arguments before being rethrown.
        /// </summary>
        private void OnClashResultsChanged(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                ClashViewer.Refresh();
                ClashResultsBase.SaveRequired = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                // A bare throw rethrows the same exception with its original stack, so callers see
                // the real failure after it has been logged; every handler here ends this way.
                throw;
            }
        }

        /// <summary>
        /// Clears the view under a label, then zooms in south-east isometric to the event's point.
        /// The label is ClashType, then resource string 15249, then ClashName; for example, type
        /// "Hard" and name "C1" give "Hard", that string, then "C1".
        /// </summary>
        private void OnZoomToClash(object sender, ClashPropertyEventArgs e)
        {
            // Both points are declared before the try so the catch can log them; if a failure
            // comes before assignment, they log as the origin.
            Point3d ptClash = new Point3d();
            Point3D pt = new Point3D();

            try
            {
                bool bCleared = Interface.View.ClearView(e.ClashType + ResourceStrings.GetString(15249) + e.ClashName);

                pt = e.Point;
                // The event's Point3D is copied component by component into the AutoCAD Point3d
                // that ZoomToLocation takes.
                ptClash = new Point3d(pt.X, pt.Y, pt.Z);

                // attempt to zoom in to member[0]
                try
                {
                    // The entity handles come from the palette's SelectedClash, not from the
                    // event, while the location comes from the event point.
                    Interface.View.ZoomToLocation(SelectedClash.Member01.EntityHandle, ptClash, Interface.ViewDirection.SeIso);
                }
                catch
                {
                    // Any exception from the first zoom retries with the second member. If this
                    // zoom also throws, the outer catch logs and rethrows.
                    Interface.View.ZoomToLocation(SelectedClash.Member02.EntityHandle, ptClash, Interface.ViewDirection.SeIso);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e, ptClash, pt);

                throw;
            }
        }

        /// <summary>
        /// Shows the configuration file dialog with true, then reads a NamedObjectStorage record
        /// after the dialog call returns.
        /// </summary>
        private void OnSelectConfigurationRequested(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                ClashPluginHelper.ShowConfigurationFileDialog(true);

                var oResult = NamedObjectStorage.GetRecord(ResourceStrings.GetString(14894));
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// A purge request only reloads the xref state with false; any failure is logged and
        /// rethrown.
        /// </summary>
        private void OnPurgeRequested(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                ClashPluginHelper.ReloadXrefState(false);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// Saves the selected test's result list and then raises resolveClashClickedHandler with
        /// fresh ClashViewerEventArgs. A throwing Save skips the notification.
        /// </summary>
        private void OnSaveClashResults(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                // Subscribers to resolveClashClickedHandler are notified only after Save returns without
                // throwing.
                TestViewModel.SelectedClashTest.ClashResultsList.Save(true, false);

                // The delegate is null when nothing has subscribed, so it is invoked only after
                // this check.
                if (resolveClashClickedHandler != null)
                {
                    resolveClashClickedHandler(sender, new ClashViewerEventArgs());
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }
        /// <summary>
        /// The highlight overrule is switched off while the new value is written. It is then set
        /// back to EnableClashIsolation, so it ends matching the isolation setting whatever its
        /// earlier state. Regen redraws with the new record. If any step throws, the inner catch
        /// drops it, and the overrule can stay disabled with no regen.
        /// </summary>
        private void OnClashHighlightChanged(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                try
                {
                    MyCommands.ClashTagger.HighlightClashOverruleEnable(false);

                    NamedObjectStorage.SetRecord(ResourceStrings.GetString(14566), e.Value, 290);

                    MyCommands.ClashTagger.HighlightClashOverruleEnable(MyCommands.ClashTagger.EnableClashIsolation);

                    Interface.View.Regen();
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }
        /// <summary>
        /// Acts only while awaitingNamedDrawing is set or when the sender is a ClashPaletteGui;
        /// toggles from other senders are ignored. Convert.ToBoolean turns a null value into false,
        /// and a value it cannot convert throws, which the inner catch drops.
        /// </summary>
        private void OnSingleViewportToggled(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                try
                {
                    if (awaitingNamedDrawing || sender is ClashPaletteGui)
                    {
                        ClashPluginHelper.SetViewportMode(Convert.ToBoolean(e.Value), false);
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// Passes the toggled value to ApplyIsolationSetting with false as its second argument.
        /// Conversion or apply failures are dropped, so this handler never reaches its logging
        /// catch.
        /// </summary>
        private void OnGlyphsToggled(object sender, ClashPropertyEventArgs e)
        {
            try
            {
                try
                {
                    ApplyIsolationSetting(Convert.ToBoolean(e.Value), false);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// Skips all work when the event index equals the stored one, so reselecting the same clash
        /// causes no store, notification or regen. For example, stored 3 and event 3 returns at
        /// once, while event 5 stores 5, notifies ClashPluginHelper and regenerates.
        /// </summary>
        private void OnSelectedResultChanged(object sender, ClashPropertyEventArgs e)
        {
            try
            {
				// A missing record reads as no selection (-1), so the first clash selected on a
				// drawing is handled too.
				int nSelectedIndex = NamedObjectStorage.GetRecord(ResourceStrings.GetString(14829)) == null ? -1 : Convert.ToInt32(NamedObjectStorage.GetRecord(ResourceStrings.GetString(14829)));

                if (e.SelectedResultIndex == nSelectedIndex)
                {
                    return;
                }

                try
                {
                    // The index is stored before the helper is notified, so a later failure still
                    // leaves the new index recorded.
                    NamedObjectStorage.SetRecord(ResourceStrings.GetString(14829), e.SelectedResultIndex, 90);

					ClashPluginHelper.OnClashSelectionChanged(sender, e);

					if (!e.ClashObjectsInModel)
                    {
						// This exception is caught right below, so clashes whose objects are
						// absent from the model still reach Regen. Other exceptions from SetRecord
						// or OnClashSelectionChanged go to the outer catch and skip Regen.
						throw new ClashObjectNotInCurrentModel(e.ClashName, e.XRefFile, e.XrefPath);
					}
				}
				catch (ClashObjectNotInCurrentModel)
				{
                }

                Interface.View.Regen();
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        private void OnControlClashTestUnloaded(object sender, ClashPropertyEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// The event args are created only when subscribers exist, so without subscribers the
        /// logged oEventArgs is null.
        /// </summary>
        private void OnViewerControlUnloaded(object sender, ClashPropertiesEventArgs e)
        {
            ClashViewerEventArgs oEventArgs = null;

            try
            {
                if (clashViewerUnloadedHandler != null)
                {
                    oEventArgs = new ClashViewerEventArgs();

                    clashViewerUnloadedHandler(sender, oEventArgs);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e, oEventArgs);

                throw;
            }
        }

        private void OnViewerControlLoaded(object sender, ClashPropertiesEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// Sets up the viewer after clash data loads. It restores the viewer and point-monitor
        /// flags, builds a report file name and loads xrefs, re-subscribes the filter handler,
        /// restores the stored result index and filter status, and regenerates. Each stage has its
        /// own catch that writes to the console, so a failed stage does not stop later ones.
        /// </summary>
        private void OnClashDataLoaded(object sender, ClashPropertiesEventArgs e)
        {
            ClashViewerEventArgs oEventArgs = null;

            try
            {
                // With no data, ClashViewerEnabled is switched off and PointMonitorEnabled
                // matches it. Viewports are reset, and the method returns before any xrefs or
                // stored selection are loaded.
                if (!e.HasData)
                {
                    try
                    {
                        // With a valid AutoIsolation license, SaveComplete is unsubscribed and
                        // BeginSave is removed then re-added. This leaves one BeginSave
                        // subscription from this palette however often data loads.
                        if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.AutoIsolation, true))
                        {
                            MyCommands.ActiveDocument.Database.SaveComplete -= new Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventHandler(OnDatabaseSaveComplete);
                            MyCommands.ActiveDocument.Database.BeginSave -= new Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventHandler(OnDatabaseBeginSave);
                            MyCommands.ActiveDocument.Database.BeginSave += new Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventHandler(OnDatabaseBeginSave);
                        }
                        MyCommands.ClashTagger.ClashViewerEnabled = false;
                        MyCommands.ClashTagger.PointMonitorEnabled = MyCommands.ClashTagger.ClashViewerEnabled;

                        Interface.View.SetVports(true, false);
                    }
                    catch (Exception isolationex)
                    {
                        // Failures in the no-data branch are only written to the console, and the
                        // method still returns early.
                        Console.WriteLine(isolationex.Message);
                    }

                    return;
                }

                try
                {
                    // A missing record means ClashViewerEnabled is off. PointMonitorEnabled copies
                    // the value that was just loaded.
                    MyCommands.ClashTagger.ClashViewerEnabled = NamedObjectStorage.GetRecord(ResourceStrings.GetString(10977)) != null ? Convert.ToBoolean(NamedObjectStorage.GetRecord(ResourceStrings.GetString(10977))) : false;

                    MyCommands.ClashTagger.PointMonitorEnabled = MyCommands.ClashTagger.ClashViewerEnabled;
                }
                catch (Exception isolationex)
                {
                    Console.WriteLine(isolationex.Message);
                }

                try
                {
                    oEventArgs = new ClashViewerEventArgs();
                    // string.Concat inserts no separators, so the parts are joined exactly as
                    // returned: report folder, prefix, resource 5174, test type, suffix, resource
                    // 15678. The folder value needs its own trailing separator to form a path.
                    oEventArgs.FileName = string.Concat(
                        Configuration.GetClashReportFolder(), 
                        Configuration.GetClashTestPrefix(),
                        ResourceStrings.GetString(5174),
                        ClashViewer.ClashTestType,
                        Configuration.GetClashTestSuffix(),
                        ResourceStrings.GetString(15678)
                        );
                    oEventArgs.HasXrefs = e.HasXrefs;
                    oEventArgs.XrefList = e.XrefList;

                    // The xref loader gets a null sender; only the built args carry the file name
                    // and the xref list from the load event.
                    ClashPluginHelper.LoadXrefsForClash(null, oEventArgs);
                }
                catch (Exception loadex)
                {
                    Console.WriteLine(loadex.Message);
                }

                try
                {
					// Removed first, so repeated loads keep one subscription.
					clashViewerControl.OnFilterChanged -= new DataObjectCollectionEventhandler(OnClashFilterChanged);
					clashViewerControl.OnFilterChanged += new DataObjectCollectionEventhandler(OnClashFilterChanged);

					if (SelectedClashTestIndex >= -1)
					{
						// Here a missing record gives index 0, whereas OnSelectedResultChanged
						// reads the same missing record as -1. A stored filter status is read as
						// an integer and cast to FilterStatus, and a missing one gives
						// FilterStatus.None.
						SelectedClashResultIndex = NamedObjectStorage.GetRecord(ResourceStrings.GetString(14829)) == null ? 0 : Convert.ToInt32(NamedObjectStorage.GetRecord(ResourceStrings.GetString(14829)));

						SelectedFilterStatus = NamedObjectStorage.GetRecord(ResourceStrings.GetString(15604)) == null ? FilterStatus.None : (FilterStatus) Convert.ToInt32(NamedObjectStorage.GetRecord(ResourceStrings.GetString(15604)));
					}
				}
                catch (Exception resultsex)
				{
					Console.WriteLine(resultsex.Message);
				}
                
                try
                {
					// A ClashProcessingException is handled by its PermanentlyDisable flag; any
					// other exception is only written to the console.
					Interface.View.Regen();
                }
                catch (ClashProcessingException clashproex)
                {
                    if (clashproex.PermanentlyDisable)
                    {
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
                catch (Exception refex)
                {
                    Console.WriteLine(refex.Message);
                }

                // ModelSpaceActive is true only when the system variable converts to exactly 1;
                // every other value gives false.
                ModelSpaceActive = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ResourceStrings.GetString(12577))) == 1 ? true : false;

				// This is reached whenever the outer try does not throw, even if earlier stages
				// failed and were only written to the console.
				isCrossDocumentEnabled = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e, oEventArgs);

                throw;
            }
        }

        /// <summary>
        /// The sender must be the ClashResult itself: a null sender returns quietly, and any other
        /// type throws InvalidCastException, which is logged and rethrown.
        /// </summary>
        private void OnClashTestMouseLeave(object sender, ClashPropertyEventArgs e)
        {
            ClashResult oSelectedClashResult = null;

            try
            {
                if (sender == null)
                {
                    return;
                }

                oSelectedClashResult = (ClashResult)sender;

                MyCommands.ClashTagger.UnhighlightClash(oSelectedClashResult);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e, oSelectedClashResult);

                throw;
            }
        }

		/// <summary>
		/// Highlights the hovered result and then zooms to it; OnClashTestMouseLeave undoes only
		/// the highlight, so the zoom stays.
		/// </summary>
		private void OnClashTestMouseOver(object sender, ClashPropertyEventArgs e)
		{
			ClashResult oSelectedClashResult = null;

			try
			{
				if (sender == null)
				{
					return;
				}

				oSelectedClashResult = (ClashResult)sender;

                MyCommands.ClashTagger.HighlightClash(oSelectedClashResult);
                MyCommands.ClashTagger.ZoomToClashResult(oSelectedClashResult);
            }
            catch (Exception ex)
			{
                ExceptionLogger.LogException(ex, this, sender, e, oSelectedClashResult);

				throw;
			}
		}

        protected override void Dispose(bool disposing)
        {
            try
            {
                try
                {
                    // An empty paletteSets returns from inside the try, so neither the wait below
                    // nor base.Dispose runs on that path.
                    if (paletteSets.Count == 0)
                    {
                        return;
                    }

                    // Clears the palette and disposes ClashTagger before unsubscribing the
                    // application events. A failure at any step skips the later unsubscriptions
                    // but still reaches base.Dispose.
                    Clear();
                    MyCommands.ClashTagger.Dispose();

                    Application.DocumentManager.DocumentToBeDestroyed -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(OnDocumentCollectionChanged);
                    Application.DocumentManager.DocumentDestroyed -= new Autodesk.AutoCAD.ApplicationServices.DocumentDestroyedEventHandler(OnDocumentDestroyed);
                    Application.QuitWillStart -= new EventHandler(MarkClosing);

                    Application.BeginQuit -= new EventHandler(OnApplicationClosing);
                }
                catch
                {
                }

                GC.WaitForFullGCComplete();
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, disposing);

                throw;
            }
		}

        #region Publics

        /// <summary>
        /// Passes straight through to the base window state and only adds logging of failures,
        /// including the value being set.
        /// </summary>
        public override Autodesk.AutoCAD.Windows.Window.State WindowState
        {
            get
            {
                try
                {
                    return base.WindowState;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex, this);

                    throw;
                }
            }
            set
            {
                try
                {
                    base.WindowState = value;
                }
                catch (Exception ex)
                {
                    ExceptionLogger.LogException(ex, this, value);

                    throw;
                }
            }
        }
        #endregion

        #region Protects
        /// <summary>
        /// Unsubscribes the active document's database save handlers and the OnDocumentActivated2
        /// handler. bIsDestroyed is only logged, and failures such as having no active document are
        /// dropped.
        /// </summary>
        protected void _DocumentToBeDestroyed(bool bIsDestroyed = true)
        {
            try
            {
                try
                {
                    MyCommands.ActiveDocument.Database.SaveComplete -= new Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventHandler(OnDatabaseSaveComplete);
                    MyCommands.ActiveDocument.Database.BeginSave -= new Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventHandler(OnDatabaseBeginSave);
                    Application.DocumentManager.DocumentActivated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(OnDocumentActivated2);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, bIsDestroyed);

                throw;
            }
        }

        protected void _DocumentBecameCurrent(bool bIsCreated = false)
        {
            try
            {
                try
                {
                    // Removing the handler first keeps the later += from adding a second
                    // subscription. If removal throws, isReloadRequired is set and the method
                    // carries on.
                    clashViewerControl.DataContextChanged -= new DependencyPropertyChangedEventHandler(OnClashViewerDataContextChanged);
                }
                catch
                {
                    isReloadRequired = true;
                }

                try
                {
                    ModelSpaceActive = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ResourceStrings.GetString(12577))) == 1 ? true : false;

                    clashViewerControl.DataContextChanged += new DependencyPropertyChangedEventHandler(OnClashViewerDataContextChanged);

                    // The stored model name is the document's file name without its directory, for
                    // example "Plant.dwg". It is written only when it differs.
                    if (Models.ActiveModelName != Path.GetFileName(MyCommands.ActiveDocument.Name))
                    {
                        Models.ActiveModelName = Path.GetFileName(MyCommands.ActiveDocument.Name);
                    }
                }
                catch
                {
                    // eat this error!
                }

                // Both flags are reset on every activation, even when the steps above failed.
                isModelLoaded = false;
                isCommentsDirty = false;

                GC.Collect();
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, bIsCreated);

                throw;
            }
        }
        #endregion

        #region Level 0 Events
        private void OnCommandWillStart(object sender, Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            try
            {
                // Only the command name is lowercased, so the resource text must already be
                // lowercase to match mixed-case names.
                if (e.GlobalCommandName.ToLower().Contains(ResourceStrings.GetString(15687)))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        /// <summary>
        /// On .NET Framework this attribute lets the catch blocks in this method receive
        /// corrupted-state exceptions such as access violations.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void OnDocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            try
            {
                // OnDocumentActivated2 is detached on each activation before anything else,
                // including for documents skipped below.
                Application.DocumentManager.DocumentActivated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(OnDocumentActivated2);
                
                // Documents are skipped when none is active or when the lowercased document name
                // starts with resource string 14438.
                if (MyCommands.ActiveDocument == null || MyCommands.ActiveDocument.Name.ToLower().StartsWith(ResourceStrings.GetString(14438)))
                {
                    return;
                }

                try
                {
                    _DocumentBecameCurrent(false);
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        private void OnDocumentBeginClose2(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentBeginCloseEventArgs e)
        {
            try
            {
                try
                {
                    // This test uses the stored ActiveModelName rather than the document name. A
                    // null ActiveModelName throws inside the inner try, which is dropped, and
                    // execution reaches the reset of isViewerSynced.
                    if (MyCommands.ActiveDocument == null || Models.ActiveModelName.ToLower().StartsWith(ResourceStrings.GetString(14438)))
                    {
                        return;
                    }

                    isViewerSynced = true;

                    try
                    {
                        // isModelLoaded stays true after close begins; _DocumentBecameCurrent is
                        // what sets it back to false.
                        isModelLoaded = true;
                    }
                    catch (AppException)
                    {
                        // do nothing here!
                    }
                    catch (Exception)
                    {
                        // do nothing here!
                    }
                }
                catch
                {
                }

                // isViewerSynced is true only during the block above; the early return exits the
                // method before this line, leaving the flag unchanged on that path.
                isViewerSynced = false;
            }
            catch (Exception ex)
            {
                ExceptionLogger.LogException(ex, this, sender, e);

                throw;
            }
        }

        #endregion
    }
}
