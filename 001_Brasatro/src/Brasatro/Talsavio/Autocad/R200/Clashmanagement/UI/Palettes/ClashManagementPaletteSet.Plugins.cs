/*
 * Connects the clash management palette to the active AutoCAD drawing and to plug-ins found in the
 * bundle folder. RefreshClashes looks up the clash test collection for the active drawing by file
 * name, creates one the first time a name is seen, and passes it to the viewer control. When the
 * management feature is licensed, it first calls LoadcmsPlugins in Refresh mode. LoadcmsPlugins is
 * one entry point whose mode decides what happens: pushing current results into plug-ins already
 * loaded, loading and wiring enabled AutoCAD plug-ins with an idle handler, detaching them, or
 * rewiring them after a selection change. The InstalledPlugins collection is built by whichever
 * mode needs it first and is then shared between calls, while the event handlers store selection
 * state, regenerate the view or forward to ClashPluginHelper.
 */
using Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Events;
using Brasatro.Talsavio.CMSGlobal;
using Brasatro.Talsavio.CMSGlobal.ClashReports;
using Brasatro.Talsavio.CMSGlobal.Events;
using Brasatro.Talsavio.CMSGlobal.Exceptions;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins;
using Brasatro.Talsavio.CMSGlobal.Interface.Plugins.Events;
using Brasatro.Talsavio.Licensing;
using Brasatro.Talsavio.Licensing.CMSClashlicensing;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using ClashEditor;
using System;
using System.IO;


namespace Brasatro.Talsavio.Autocad.R200.Clashmanagement.UI.Palettes
{
    public partial class ClashManagementPaletteSet : cmsBasePalette, IDisposable
    {
        #region Public Methods
        /// <summary>
        /// Refreshes the clashes on to the clash management form
        /// </summary>
        /// <param name="bReset">True to reset the model name.</param>
        public void RefreshClashes(bool bReset = false)
        {
            // If reading the active document fails, the outer catch ends the method before any
            // model entry is created or any control is updated.
            string sModelPath = null;
            ClashTestCollection oTestColl = null;

            // Check if the feature is licensed for the session
            var bObject = InitializeLicense.Load();
            // The plug-in refresh runs before and outside the try block below, and LoadcmsPlugins
            // catches its own failures, so a plug-in problem cannot stop the model refresh.
            if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.ManagementFeature, true))
                LoadcmsPlugins(PluginLoadType.Refresh);

            // Both catches at the end of this block do nothing, so a failure at any step leaves
            // the palette showing whatever it held before the call.
            try
            {
                // get the drawing path
                sModelPath = MyCommands.ActiveDocument.Name;

                // Check if we have reset
                if (bReset == true)
                {
                    // On reset the drawing path is replaced by a resource string, so every lookup
                    // below uses the file-name part of that string instead of the drawing's name.
                    sModelPath = ResourceStrings.RESX_GetString(12594);
                }
                else if (MyCommands.ActiveDocument.IsNamedDrawing == false)
                {
                    // For an unsaved drawing a new tagger replaces the one held on MyCommands, and
                    // the document's Name is still used as the model path.
                    MyCommands.ClashTagger = new Interface.TagClashes();
                }

                // Check if we have data for the active model
                if (Models[Path.GetFileName(sModelPath)] == null)
                {
                    // Create a table for the active model
                    oTestColl = new ClashTestCollection();

                    // Models are keyed by file name only, so "C:\A\plan.dwg" and "D:\B\plan.dwg"
                    // both map to "plan.dwg" and share one collection. A new collection is made
                    // only when the indexer returns null for that name.
                    oTestColl.ActiveModelName = Path.GetFileName(sModelPath);
                    // Configuration is assigned again below for existing entries, so new and old
                    // models both end up with the palette's current configuration.
                    oTestColl.Configuration = Configuration;

                    // After this Add, the lookups below with the same file name find this
                    // collection.
                    Models.Add(oTestColl);
                }

                // Set the active model name
                configurationEditor.ActiveModelName = Path.GetFileName(sModelPath);
                // The configuration editor and the viewer get the same file name, so both refer to
                // the same Models entry.
                clashViewerControl.ActiveModelName = Path.GetFileName(sModelPath);
                // The viewer is given the configuration file path along with the model name before
                // the tests are assigned.
                clashViewerControl.ConfigurationFile = ConfigurationFile;

                // Set the configuration for the active model
                Models[Path.GetFileName(sModelPath)].Configuration = Configuration;

                // This inner try keeps two outcomes apart: "no tests loaded" clears the viewer,
                // while any other failure only prints a message and leaves the viewer as it was.
                try
                {
                    // Check if we have any clash tests loaded
                    if (Models[Path.GetFileName(sModelPath)].CheckForClashTests() == false)
                    {
                        // Thrown only to reach the catch below, so for a model with no tests the
                        // conversion factor and the viewer's tests are not set from this model.
                        throw new ClashTestException();
                    }

                    // The shared static factor takes the active drawing's measurement scale before
                    // the viewer receives the collection, so the factor is already current when
                    // the assignment below runs.
                    ClashResultsBase.ModelConversionFactor = MyCommands.MeasurementScale;

                    // Get the latest clash test for the active model
                    clashViewerControl.ClashTests = Models[Path.GetFileName(sModelPath)];
                }
                catch (ClashTestException)
                {
                    // A model without clash tests shows an empty viewer rather than the previous
                    // drawing's tests.
                    clashViewerControl.ClashTests = null;
                }
                catch (Exception ex)
                {
                    // Other failures are only written to the console; the viewer keeps its earlier
                    // tests.
                    Console.WriteLine(ex.Message);
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // do nothing.

            }
            catch (Exception)
            {
                // Do nothing.
            }
        }

        /// <summary>
        /// Loading the plugins based on the load type
        /// </summary>
        /// <param name="plType">The option to load the plugins.</param>
        private void LoadcmsPlugins(PluginLoadType plType)
        {
            // sFolder stays null unless the bundle's plug-in folder exists and holds at least one
            // file matching the resource pattern; otherwise no mode below runs.
            string sFolder = null;

            // The outer catch ignores any failure, so a plug-in that throws while loading ends the
            // loop for that call and the remaining plug-ins are not handled.
            try
            {
                // The plug-in folder is BundleFolder plus a resource string; the same expression
                // is later used as InstalledPlugins.PluginFolder.
                if (Directory.Exists(solteFen_plugin.BundleFolder + ResourceStrings.RESX_GetString(11259)))
                {
                    // GetFiles is called with a resource search pattern; zero matches means this
                    // call does nothing, whatever the mode.
                    if (Directory.GetFiles(solteFen_plugin.BundleFolder + ResourceStrings.RESX_GetString(11259), ResourceStrings.RESX_GetString(11294)).Length > 0)
                    {
                        // The default support folder is under the common application data folder;
                        // it is replaced below if it does not exist.
                        sFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ResourceStrings.RESX_GetString(11305);

                        switch (plType)
                        {
                            // Refresh mode never loads a plug-in assembly; it only updates plug-in
                            // objects whose ClashFeaturePlugin or ClashDocMgtPlugin is already
                            // set, which EnableEnvironment or SelectedTestChanged does.
                            case PluginLoadType.Refresh:
                                {
                                    try
                                    {
                                        // The collection is built only on the first call that
                                        // finds it null; later calls reuse the same loaded list.
                                        if (InstalledPlugins == null)
                                        {
                                            if (!Directory.Exists(sFolder))
                                            {
                                                // When the common folder is missing, a directory
                                                // utility object built from three resource strings
                                                // and true supplies the folder through its ToString
                                                // result.
                                                sFolder = new CMSGlobal.DirectoryUtilities.Directory(ResourceStrings.RESX_GetString(11382), ResourceStrings.RESX_GetString(11399), ResourceStrings.RESX_GetString(11440), true).ToString();
                                            }

                                            // SupportFolder is static on ClashPluginObjects and is
                                            // set before the instance is created and loaded, so
                                            // Load runs with it in place.
                                            ClashPluginObjects.SupportFolder = sFolder;
                                            InstalledPlugins = new ClashPluginObjects();
                                            InstalledPlugins.PluginFolder = solteFen_plugin.BundleFolder + ResourceStrings.RESX_GetString(11259);
                                            InstalledPlugins.Load(false);
                                        }

                                        // The feature and document-management checks are
                                        // independent, so an object with both plug-ins set gets
                                        // both updates.
                                        foreach (ClashPluginObject plObject in InstalledPlugins)
                                        {
                                            if (plObject.ClashFeaturePlugin != null && TestViewModel.ClashResults != null)
                                            {
                                                // Path and results are pushed only when results
                                                // exist and at least one discipline test is present;
                                                // otherwise the plug-ins keep their earlier values.
                                                if (TestViewModel.DisciplineClashTests.Count > 0)
                                                {
                                                    plObject.ClashFeaturePlugin.ClashTestPath = TestViewModel.ClashTestFileName;
                                                    plObject.ClashFeaturePlugin.ClashesInModel = CurrentResults;
                                                }
                                            }

                                            if (plObject.ClashDocMgtPlugin != null && TestViewModel.ClashResults != null)
                                            {
                                                if (TestViewModel.DisciplineClashTests.Count > 0)
                                                {
                                                    plObject.ClashDocMgtPlugin.ClashTestPath = TestViewModel.ClashTestFileName;
                                                    plObject.ClashDocMgtPlugin.ClashResults = CurrentResults;
                                                }
                                            }
                                        }

                                    }
                                    catch { }
                                    finally { }
                                }
                                // Any failure in the Refresh branch is caught by its own empty
                                // catch, so the switch still ends normally.
                                break;
                            // Unlike Refresh, this mode sets SupportFolder on every call, even
                            // when InstalledPlugins already exists.
                            case PluginLoadType.EnableEnvironment:
                                {
                                    if (!Directory.Exists(sFolder))
                                    {
                                        sFolder = new CMSGlobal.DirectoryUtilities.Directory(ResourceStrings.RESX_GetString(11382), ResourceStrings.RESX_GetString(11399), ResourceStrings.RESX_GetString(11440), true).ToString();
                                    }

                                    // Attach the idle handler to update the ribbon tabs
                                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(OnIdleUpdateRibbonTabs);

                                    ClashPluginObjects.SupportFolder = sFolder;
                                    if (InstalledPlugins == null)
                                    {
                                        InstalledPlugins = new ClashPluginObjects();
                                        InstalledPlugins.PluginFolder = solteFen_plugin.BundleFolder + ResourceStrings.RESX_GetString(11259);
                                        InstalledPlugins.Load(false);
                                    }

                                    foreach (ClashPluginObject plObject in InstalledPlugins)
                                    {
                                        // Only plug-ins hosted in AutoCAD and enabled are loaded
                                        // or shown; all others are skipped completely.
                                        if (plObject.HostApplication == HostApplication.AutoCAD)
                                        {
                                            if (plObject.IsEnabled)
                                            {
                                                if (plObject.ClashPluginType == ClashPluginType.Feature)
                                                {
                                                    if (plObject.ClashFeaturePlugin == null)
                                                    {
                                                        // The assembly path is PluginFolder, a resource
                                                        // separator, the plug-in Name and a resource suffix.
                                                        // Initialize is called on ClashFeaturePlugin right
                                                        // after, so LoadPlugin must fill that property for a
                                                        // Feature plug-in.
                                                        plObject.LoadPlugin(InstalledPlugins.PluginFolder + ResourceStrings.RESX_GetString(5174) + plObject.Name + ResourceStrings.RESX_GetString(15669));
                                                        plObject.ClashFeaturePlugin.Initialize(true);
                                                    }
                                                    else
                                                    {
                                                        // An already loaded plug-in is not initialized
                                                        // again; its ribbon tab is only made visible,
                                                        // reversing what DisableEnvironment set.
                                                        plObject.ClashFeaturePlugin.IsRibbonTabVisible = true;
                                                    }

                                                    // Handlers are wired only when results exist and at
                                                    // least one discipline test is present, the same
                                                    // condition Refresh uses for pushing data.
                                                    if (TestViewModel.ClashResults != null)
                                                    {
                                                        if (TestViewModel.DisciplineClashTests.Count > 0)
                                                        {
                                                            // Events do not merge repeat subscriptions, so each
                                                            // handler is detached before it is attached again.
                                                            plObject.ClashFeaturePlugin.OnRibbonEnabled -= new PluginEventHandler(OnFeatureRibbonEnabled);
                                                            plObject.ClashFeaturePlugin.OnRibbonEnabled += new PluginEventHandler(OnFeatureRibbonEnabled);
                                                            plObject.ClashFeaturePlugin.OnRibbonDisabled -= new PluginEventHandler(OnFeatureRibbonDisabled);
                                                            plObject.ClashFeaturePlugin.OnRibbonDisabled += new PluginEventHandler(OnFeatureRibbonDisabled);
                                                            plObject.ClashFeaturePlugin.OnClashReportsRequested -= new PluginEventHandler(OnFeatureReportsRequested);
                                                            plObject.ClashFeaturePlugin.OnClashReportsRequested += new PluginEventHandler(OnFeatureReportsRequested);
                                                            plObject.ClashFeaturePlugin.OnConfigurationRequested -= new PluginEventHandler(OnFeatureConfigurationRequested);
                                                            plObject.ClashFeaturePlugin.OnConfigurationRequested += new PluginEventHandler(OnFeatureConfigurationRequested);
                                                        }
                                                    }
                                                }
                                                else if (plObject.ClashPluginType == ClashPluginType.DocumentManagement)
                                                {
                                                    if (plObject.ClashDocMgtPlugin == null)
                                                    {
                                                        // Document-management plug-ins use the same path
                                                        // rule, and Initialize is called on
                                                        // ClashDocMgtPlugin, so LoadPlugin must fill that
                                                        // property for this type.
                                                        plObject.LoadPlugin(InstalledPlugins.PluginFolder + ResourceStrings.RESX_GetString(5174) + plObject.Name + ResourceStrings.RESX_GetString(15669));
                                                        plObject.ClashDocMgtPlugin.Initialize(true);
                                                    }
                                                    else
                                                    {
                                                        // As with feature plug-ins, a loaded
                                                        // document-management plug-in only has its ribbon
                                                        // tab shown again.
                                                        plObject.ClashDocMgtPlugin.IsRibbonTabVisible = true;
                                                    }

                                                    if (TestViewModel.ClashResults != null)
                                                    {
                                                        if (TestViewModel.DisciplineClashTests.Count > 0)
                                                        {
                                                            plObject.ClashDocMgtPlugin.OnRibbonEnabled += new PluginEventHandler(OnDocMgtRibbonEnabled);
                                                            plObject.ClashDocMgtPlugin.OnRibbonDisabled += new PluginEventHandler(OnDocMgtRibbonDisabled);
                                                            plObject.ClashDocMgtPlugin.OnClashReportsRequested += new PluginEventHandler(OnDocReportsRequested);
                                                            plObject.ClashDocMgtPlugin.OnConfigurationRequested += new PluginEventHandler(OnDocConfigurationRequested);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            // This mode removes the idle handler and the ribbon enabled and
                            // disabled handlers and hides the tabs; plug-ins stay loaded, and
                            // their reports and configuration handlers stay attached.
                            case PluginLoadType.DisableEnvironment:
                                {
                                    Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new EventHandler(OnIdleUpdateRibbonTabs);

                                    foreach (ClashPluginObject plObject in InstalledPlugins)
                                    {
                                        if (plObject.HostApplication == HostApplication.AutoCAD)
                                        {
                                            if (plObject.IsEnabled)
                                            {
                                                if (plObject.ClashPluginType == ClashPluginType.Feature)
                                                {
                                                    // Removing with a new delegate of the same method
                                                    // detaches the matching subscription; if none is
                                                    // attached, the removal does nothing.
                                                    plObject.ClashFeaturePlugin.OnRibbonEnabled -= new PluginEventHandler(OnFeatureRibbonEnabled);
                                                    plObject.ClashFeaturePlugin.OnRibbonDisabled -= new PluginEventHandler(OnFeatureRibbonDisabled);

                                                    // The tab is hidden here and shown again by
                                                    // EnableEnvironment or SelectedTestChanged through
                                                    // IsRibbonTabVisible = true.
                                                    plObject.ClashFeaturePlugin.IsRibbonTabVisible = false;
                                                }
                                                else if (plObject.ClashPluginType == ClashPluginType.DocumentManagement)
                                                {
                                                    plObject.ClashDocMgtPlugin.OnRibbonEnabled -= new PluginEventHandler(OnDocMgtRibbonEnabled);
                                                    plObject.ClashDocMgtPlugin.OnRibbonDisabled -= new PluginEventHandler(OnDocMgtRibbonDisabled);

                                                    plObject.ClashDocMgtPlugin.IsRibbonTabVisible = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            // This mode loads like EnableEnvironment but only when
                            // InstalledPlugins already exists; it neither creates the collection,
                            // sets SupportFolder, nor touches the idle handler, and it rewires
                            // only the reports and configuration handlers.
                            case PluginLoadType.SelectedTestChanged:
                                {
                                    if (InstalledPlugins != null)
                                    {
                                        foreach (ClashPluginObject plObject in InstalledPlugins)
                                        {
                                            if (plObject.HostApplication == HostApplication.AutoCAD)
                                            {
                                                if (plObject.IsEnabled)
                                                {
                                                    if (plObject.ClashPluginType == ClashPluginType.Feature)
                                                    {
                                                        if (plObject.ClashFeaturePlugin == null)
                                                        {
                                                            // The same path rule as in EnableEnvironment loads a
                                                            // feature plug-in that is enabled but not yet
                                                            // loaded.
                                                            plObject.LoadPlugin(InstalledPlugins.PluginFolder + ResourceStrings.RESX_GetString(5174) + plObject.Name + ResourceStrings.RESX_GetString(15669));
                                                            plObject.ClashFeaturePlugin.Initialize(true);
                                                        }
                                                        else
                                                        {
                                                            plObject.ClashFeaturePlugin.IsRibbonTabVisible = true;
                                                        }

                                                        if (TestViewModel.ClashResults != null)
                                                        {
                                                            if (TestViewModel.DisciplineClashTests.Count > 0)
                                                            {
                                                                // Each clash selection runs this path, so the reports
                                                                // and configuration handlers are detached before they
                                                                // are attached again.
                                                                plObject.ClashFeaturePlugin.OnClashReportsRequested -= new PluginEventHandler(OnFeatureReportsRequested);
                                                                plObject.ClashFeaturePlugin.OnClashReportsRequested += new PluginEventHandler(OnFeatureReportsRequested);
                                                                plObject.ClashFeaturePlugin.OnConfigurationRequested -= new PluginEventHandler(OnFeatureConfigurationRequested);
                                                                plObject.ClashFeaturePlugin.OnConfigurationRequested += new PluginEventHandler(OnFeatureConfigurationRequested);
                                                            }
                                                        }
                                                    }
                                                    else if (plObject.ClashPluginType == ClashPluginType.DocumentManagement)
                                                    {
                                                        if (plObject.ClashDocMgtPlugin == null)
                                                        {
                                                            // A document-management plug-in not yet loaded is
                                                            // loaded and initialized here with the same path
                                                            // rule.
                                                            plObject.LoadPlugin(InstalledPlugins.PluginFolder + ResourceStrings.RESX_GetString(5174) + plObject.Name + ResourceStrings.RESX_GetString(15669));
                                                            plObject.ClashDocMgtPlugin.Initialize(true);
                                                        }
                                                        else
                                                        {
                                                            plObject.ClashDocMgtPlugin.IsRibbonTabVisible = true;
                                                        }

                                                        if (TestViewModel.ClashResults != null)
                                                        {
                                                            if (TestViewModel.DisciplineClashTests.Count > 0)
                                                            {
                                                                // Document-management handlers are detached before
                                                                // they are attached, matching the feature branch
                                                                // above, so repeated selections keep one
                                                                // subscription each.
                                                                plObject.ClashDocMgtPlugin.OnClashReportsRequested -= new PluginEventHandler(OnDocReportsRequested);
                                                                plObject.ClashDocMgtPlugin.OnClashReportsRequested += new PluginEventHandler(OnDocReportsRequested);
                                                                plObject.ClashDocMgtPlugin.OnConfigurationRequested -= new PluginEventHandler(OnDocConfigurationRequested);
                                                                plObject.ClashDocMgtPlugin.OnConfigurationRequested += new PluginEventHandler(OnDocConfigurationRequested);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch { }
            finally { }
        }

        /// <summary>
        /// Handles a change of the selected clash test.
        /// </summary>
        private void OnClashTestSelected(object sender, ClashPropertyEventArgs e)
        {
            // The plug-in update has its own try, so a licensing or plug-in failure cannot stop
            // the selection from being stored below.
            try
            {
                // Check if the feature is licensed for the session
                if (InitializeLicense.CheckIfFeatureIsValid(ApplicationFeatures.ManagementFeature, true))
                    LoadcmsPlugins(PluginLoadType.SelectedTestChanged);
            }
            catch { }
            finally { }

            try
            {
                // Update the stored settings
                NamedObjectStorage.SetRecord(ResourceStrings.RESX_GetString(14768), e.SelectedClashTestIndex, 90);
                // The test index, result index and filter status are stored as three records with
                // the same third argument.
                NamedObjectStorage.SetRecord(ResourceStrings.RESX_GetString(14829), e.SelectedResultIndex, 90);
                // The filter status is stored as its integer value; OnReportFolderChanged reads
                // the test index record back with Convert.ToInt32.
                NamedObjectStorage.SetRecord(ResourceStrings.RESX_GetString(15604), (int)e.FilterStatus, 90);

                // The entry is found by the file name of ActiveModel and then by the selected
                // test's name; if either lookup fails, the catch skips both writes and the regen
                // below still runs.
                Models[Path.GetFileName(ActiveModel)][TestViewModel.SelectedClashTest.ClashTestName].IsFileLoaded = clashViewerControl.SelectedClashTestObject.IsFileLoaded;
                // The viewer's loaded flag and the current results are copied into the stored
                // entry for the selected test.
                Models[Path.GetFileName(ActiveModel)][TestViewModel.SelectedClashTest.ClashTestName].ClashResults = CurrentResults;
            }
            catch { }
            finally { }

            // Refresh the view the colours may have changed
            Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.View.Regen();
        }

        private void OnReportFolderChanged(object sender, ClashPropertiesEventArgs e)
        {
            // The viewer's selected test is restored from the record written in
            // OnClashTestSelected; Convert.ToInt32 of a null record gives 0, which selects the
            // first test.
            clashViewerControl.SelectedClashTestIndex = Convert.ToInt32(NamedObjectStorage.GetRecord(ResourceStrings.RESX_GetString(14768)));
        }

        private void OnClashAreaChanged(object sender, ClashPropertiesEventArgs e)
        {
        }

        /// <summary>
        /// Either a view change or the end of a redraw clears the move flag, whichever arrives
        /// first.
        /// </summary>
        private void CviewChangedHandler(object sender, EventArgs e)
        {
            // Set the flag
            isMoveInProgress = false;
        }

        /// <summary>
        /// Clears the same flag as the view-changed handler, so the move state ends on redraw
        /// completion as well.
        /// </summary>
        private void CviewRedrawCompleteHandler(object sender, EventArgs e)
        {
            // Set the flag
            isMoveInProgress = false;
        }

        /// <summary>
        /// Subscribers are told first and the view is regenerated after; any failure not handled by
        /// the inner catch is dropped by the outer one.
        /// </summary>
        private void OnClashFilterChanged(object sender, DataObjectEventArgs e)
        {
            ClashViewerEventArgs pArgs;

            try
            {
                // Arguments are built only when there is a subscriber, and they are sent without
                // any filter details set.
                if (filterChangedHandler != null)
                {
                    pArgs = new ClashViewerEventArgs();
                    filterChangedHandler(sender, pArgs);
                }

                try
                {
                    // Refresh the view the colours may have changed
                    Brasatro.Talsavio.Autocad.R200.Clashmanagement.Interface.View.Regen();
                }
                catch (ClashProcessingException px)
                {
                    // A ClashProcessingException from the regen decides which isolation setting on
                    // the shared palette is set to false; any other exception goes to the outer
                    // catch.
                    if (px.PermanentlyDisable == true)
                    {
                        solteFen_plugin.ClashPalette.EnableClashIsolation = false;
                    }
                    else
                    {
                        solteFen_plugin.ClashPalette.TemporarilyDisableIsolation = false;
                    }
                }
            }
            catch { }
        }

        private void OnControlVisibilityChanged(object sender, ControlEventArgs e)
        {
            ClashViewerEventArgs pArgs;

            // When the system variable named by the resource string reads 1, the clash view
            // follows the palette's own Visible value rather than e.IsVisible.
            if (Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(ResourceStrings.RESX_GetString(12424))) == 1)
            {
                CturnONCurrentModelClashView(Visible);
            }

            // Subscribers receive e.IsVisible, which can differ from the Visible value used for
            // the clash view above.
            if (selectedTabPageChangedHandler != null)
            {
                pArgs = new ClashViewerEventArgs();
                pArgs.Visible = e.IsVisible;
                selectedTabPageChangedHandler(sender, pArgs);
            }
        }

        private void OnConfigurationChanged(object sender, ClashConfigEventArgs e)
        {
            // Configuration editor changes are handled entirely by ClashPluginHelper.
            ClashPluginHelper.OnConfigurationEditorChanged(sender, e);
        }

        private void CcurrentCoordinateHandler(object sender, ClashPropertyEventArgs e)
        {
            // The current-coordinate handler maps to the license check on unselect, and the
            // new-coordinate handler below maps to the check on select.
            ClashPluginHelper.CheckLicenseOnUnselect(sender, e);
        }

        private void CnewCoordinateHandler(object sender, ClashPropertyEventArgs e)
        {
            ClashPluginHelper.CheckLicenseOnSelect(sender, e);
        }

        private void OnCommentEdited(Comments sender, ClashCommentsEventArgs e)
        {
            // Editing a comment marks the shared results as needing a save; saving comments sets
            // the same flag, while deleting one leaves it unchanged.
            ClashResultsBase.SaveRequired = true;
        }

        private void CsaveCommentsHandler(Comments sender, ClashCommentsEventArgs e)
        {
            ClashResultsBase.SaveRequired = true;
        }

        private void OnCommentDeleted(Comments sender, ClashCommentsEventArgs e)
        {
        }
        #endregion
    }
}
